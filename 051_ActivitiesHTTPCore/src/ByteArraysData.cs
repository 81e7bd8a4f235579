/*
 * Uploads several byte arrays as one multipart body. Each part goes under the form field "file"
 * and is named by the name at the same index from AddFileInfo.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using Activities.HTTP.Core.AbstractClasses;

namespace Activities.HTTP.Core
{
    public class ByteArraysData : FileDataBase
    {
        private IEnumerable<byte[]> _data;
        private IEnumerable<string> _fileName;

        public ByteArraysData(IEnumerable<byte[]> datas)
        {
            _data = datas;
        }

        public override void AddContent(HttpRequestMessage request, string contenDataType)
        {
            var multyPartContent = new MultipartFormDataContent();
            for (int i = 0; i < _data.Count(); i++)
            {
                var byteContent = new ByteArrayContent(_data.ElementAt(i));
                byteContent.Headers.ContentType = new MediaTypeHeaderValue(contenDataType);

                // An index with no name, or an empty one, gets file{i}, so three arrays with names
                // ["a.bin"] give a.bin, file1, file2.
                if (_fileName == null || _fileName.Count() <= i || string.IsNullOrEmpty(_fileName.ElementAt(i)))
                {
                    var name = $"file{i}";
                    multyPartContent.Add(byteContent, "file", name);
                }
                else
                {
                    var name = _fileName.ElementAt(i);
                    multyPartContent.Add(byteContent, "file", name);
                }
            }
            AddContentToRequest(request, multyPartContent);
        }

        public override void AddFileInfo(IEnumerable<string> names)
        {
            // Null or empty names keep the previous list; the list is stored as given and read by
            // index later.
            if (names != null && names.Count() > 0)
            {
                _fileName = names;
            }
        }
    }
}
