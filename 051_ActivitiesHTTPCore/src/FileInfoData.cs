using Activities.HTTP.Core.AbstractClasses;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Activities.HTTP.Core
{
    /// <summary>
    /// Тип для данных FileInfo
    /// </summary>
    [System.Serializable]
    public class FileInfoData : FileDataBase
    {
        /// <summary>
        /// Only the path is stored, so the file is read when AddContent runs, not when this object
        /// is built.
        /// </summary>
        private readonly string _filePath;
        private string _fileName;
        /// <summary>
        /// Тип для данных FileInfo
        /// </summary>
        /// <param name="file">Информация о файле</param>
        public FileInfoData(FileInfo file)
        {
            _filePath = file.FullName;
        }

        /// <summary>
        /// Неявное приведение Info о файле к типу FileInfoData
        /// </summary>
        /// <param name="file">Информация о файле</param>
        public static implicit operator FileInfoData(FileInfo file)
        {
            return new(file);
        }

        /// <summary>
        /// Представление названия файла
        /// </summary>
        /// <param name="fileInfo">Нименнование файла</param>
        public override void AddFileInfo(IEnumerable<string> fileInfo)
        {
            // Only the first name is used; with no names the file's own name from the path is
            // used.
            if (fileInfo != null && fileInfo.Count() > 0) 
            {
                _fileName = fileInfo.First();
            }
            else
            {
                _fileName = Path.GetFileName(_filePath);
            }
        }

        /// <summary>
        /// Добавить контент в запрос
        /// </summary>
        /// <param name="request">HTTP запрос</param>
        /// <param name="contenDataType">Представление типа в контенте запроса</param>
        public override void AddContent(HttpRequestMessage request, string contenDataType)
        {
            var multyPartContent = new MultipartFormDataContent();
            // Existence is checked at send time, so a file removed after construction fails here
            // with the path in the exception.
            if (!File.Exists(_filePath))
            {
                throw new FileNotFoundException(Properties.Resources.HTTPResponses_FileNotFound_Exception, _filePath);
            }
            // The stream is opened here and handed to the content, which is left to the request to
            // dispose.
            var fileContent = new StreamContent(File.OpenRead(_filePath));
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(contenDataType);

            // If AddFileInfo was never called, the file name passed here is null.
            multyPartContent.Add(fileContent, "file", _fileName);
            AddContentToRequest(request, multyPartContent);
        }
    }
}
