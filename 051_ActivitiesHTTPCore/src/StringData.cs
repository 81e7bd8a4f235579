/*
 * String payload whose encoding is given at construction or left null until AddEncode sets it;
 * while it is null, StringContent sends UTF-8.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Unicode;
using Activities.HTTP.Core.AbstractClasses;


namespace Activities.HTTP.Core
{
    [System.Serializable]
    public class StringData : StringDataBase
    {
        public StringData(string data)
        {
            _data = data;
        }

        public StringData(string data, Encoding dataEncode)
        {
            _data = data;
            _dataEncode = dataEncode;
        }

        public static implicit operator StringData(string data)
        {
            return new StringData(data);
        }
    }
}
