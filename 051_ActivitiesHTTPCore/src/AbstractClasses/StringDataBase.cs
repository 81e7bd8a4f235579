/*
 * Sends a string payload as StringContent, using the encoding chosen through AddEncode and an
 * optional media type, then merges it into the request body.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Activities.HTTP.Core.AbstractClasses
{
    public abstract class StringDataBase : DataBase, IStringData
    {
        internal string _data;
        internal Encoding _dataEncode;

        public override void AddContent(HttpRequestMessage request, string contenDataType)
        {
            StringContent postData;

            // A blank type keeps StringContent's default text/plain, and a null encoding there
            // falls back to UTF-8.
            if (string.IsNullOrWhiteSpace(contenDataType))
            {
                postData = new StringContent(_data, _dataEncode);
            }
            else
            {
                postData = new StringContent(_data, _dataEncode, contenDataType);
            }
            AddContentToRequest(request, postData);
        }

        public void AddEncode(string dataEncode)
        {
            // Blank names choose Encoding.Default; other names go to Encoding.GetEncoding, which
            // throws for names it does not know.
            if (string.IsNullOrWhiteSpace(dataEncode))
            {
                _dataEncode = Encoding.Default;
            }
            else
            {
                _dataEncode = Encoding.GetEncoding(dataEncode);
            }
        }
    }
}
