/*
 * Uploads one byte array as a multipart file part under the form field "file", then merges it into
 * the request. The part is named by the first name given to AddFileInfo, or by a generated
 * default.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Activities.HTTP.Core.AbstractClasses;
using Activities.HTTP.Properties;

namespace Activities.HTTP.Core
{
    [System.Serializable]
    public class ByteArrayData : FileDataBase
    {
        private byte[] _data;
        private string _fileName;

        public ByteArrayData(byte[] data)
        {
            _data = data;
        }

        public override void AddContent(HttpRequestMessage request, string contenDataType)
        {
            var multyPartContent = new MultipartFormDataContent();
            var byteContent = new ByteArrayContent(_data);
            byteContent.Headers.ContentType = new MediaTypeHeaderValue(contenDataType);

            string name;
            // The default name counts parts already in a multipart request body, so with two
            // existing parts it becomes "file2"; with no body or a non-multipart body it stays
            // "file".
            if (string.IsNullOrEmpty(_fileName))
            {
                name = "file";
                if (request.Content is MultipartFormDataContent uploadContent)
                {
                    name += uploadContent.Count().ToString();
                }
            }
            else
            {
                name = _fileName;
            }

            multyPartContent.Add(byteContent, "file", name);
            AddContentToRequest(request, multyPartContent);
        }

        public override void AddFileInfo(IEnumerable<string> names)
        {
            // Null or empty names leave any earlier name in place, and only the first name is
            // used.
            if (names != null && names.Count() > 0)
            {
                _fileName = names.First();
            }
        }

        public static implicit operator ByteArrayData(byte[] data)
        {
            return new ByteArrayData(data);
        }
    }
}
