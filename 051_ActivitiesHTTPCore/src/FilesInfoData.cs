/*
 * Uploads several files from disk as one multipart body, each opened as a stream under the form
 * field "file". AddFileInfo must run before AddContent, because it builds the name list that
 * AddContent reads by index. Names not supplied fall back to each path's file name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Activities.HTTP.Core.AbstractClasses;


namespace Activities.HTTP.Core
{
    [System.Serializable]
    public class FilesInfoData : FileDataBase
    {
        /// <summary>
        /// A deferred Select over the given files, so the paths are recomputed on every
        /// enumeration.
        /// </summary>
        private IEnumerable<string> _filesPath;
        private IEnumerable<string> _filesName;
        public FilesInfoData(IEnumerable<FileInfo> files)
        {
            _filesPath = files.Select(x => x.FullName);
        }

        public override void AddFileInfo(IEnumerable<string> filesNames)
        {
            if (_filesName == null) 
            { 
                _filesName = new List<string>(); 
            }

            List<string> names = new();

            if (filesNames == null || filesNames.Count() == 0)
            {
                foreach (var filePath in _filesPath)
                {
                    names.Add(Path.GetFileName(filePath));
                }
            }
            else if (_filesPath.Count() > filesNames.Count())
            {
                // With fewer names than files, the given names cover the first files and the rest
                // use their own file names, so paths a.txt, b.txt, c.txt with names ["x"] give x,
                // b.txt, c.txt.
                int countPartNeadFilling = filesNames.Count();
                foreach (var name in filesNames)
                {
                    names.Add(name);
                }

                for (int i = countPartNeadFilling; i < _filesPath.Count(); i++)
                {
                    names.Add(Path.GetFileName(_filesPath.ElementAt(i)));
                }
            }
            else
            {
                // With at least as many names as files, all names are kept, and AddContent reads
                // only as many as there are paths.
                foreach (var name in filesNames)
                {
                    names.Add(name);
                }
            }

            _filesName = names;
        }

        public override void AddContent(HttpRequestMessage request, string contenDataType)
        {
            var multyPartContent = new MultipartFormDataContent();

            for (int i = 0; i < _filesPath.Count(); i++)
            {
                var fileName = _filesName.ElementAt(i);
                var filePath = _filesPath.ElementAt(i);
                // A missing file stops the whole upload before the body is attached to the
                // request.
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException(Properties.Resources.HTTPResponses_FileNotFound_Exception, filePath);
                }

                var fileContent = new StreamContent(File.OpenRead(filePath));
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(contenDataType);

                multyPartContent.Add(fileContent, "file", fileName);
            }
            AddContentToRequest(request, multyPartContent);
        }
    }
}
