using System.Collections.Generic;

namespace Activities.HTTP.Core
{
    /// <summary>
    /// Хранилище имен файлов для отправки 
    /// </summary>
    [System.Serializable]
    public class FileNamesToSend
    {
        /// <summary>
        /// Наименование файлов
        /// </summary>
        public IEnumerable<string> FilesNames { get; }

        /// <summary>
        /// Представление названия файла
        /// </summary>
        /// <param name="fileName">Название файла</param>
        public FileNamesToSend(string fileName)
        {
            // A single name becomes a one-item sequence, so callers always read FilesNames as a
            // sequence.
            FilesNames = new[] { fileName };
        }

        /// <summary>
        /// Представление названий файлов
        /// </summary>
        /// <param name="fileNames">Названия файлов</param>
        public FileNamesToSend(IEnumerable<string> fileNames)
        {
            // The sequence is stored as given, not copied, so a null argument leaves FilesNames
            // null.
            FilesNames = fileNames;
        }

        /// <summary>
        /// Неявное приведение название файла к типу FileNamesToSend
        /// </summary>
        /// <param name="fileName">Название файла</param>
        public static implicit operator FileNamesToSend(string fileName)
        {
            // Lets a single string be passed wherever a FileNamesToSend is expected.
            return new FileNamesToSend(fileName);
        }

        /// <summary>
        /// Неявное приведение список файлов к типу FileNamesToSend
        /// </summary>
        /// <param name="fileNames">Список названия файлов</param>
        public static implicit operator FileNamesToSend(List<string> fileNames)
        {
            // Explicit conversions for each collection type are needed because C# does not allow
            // implicit operators from interfaces such as IEnumerable<string>.
            return new FileNamesToSend(fileNames);
        }

        /// <summary>
        /// Неявное приведение массива файлов к типу FileNamesToSend
        /// </summary>
        /// <param name="fileNames">Массив строк с названиями файлов</param>
        public static implicit operator FileNamesToSend(string[] fileNames)
        {
            return new FileNamesToSend(fileNames);
        }

        /// <summary>
        /// Неявное приведение коллекции файлов к типу FileNamesToSend
        /// </summary>
        /// <param name="fileNames">Коллекция имен файлов</param>
        public static implicit operator FileNamesToSend(System.Collections.ObjectModel.Collection<string> fileNames)
        {
            return new FileNamesToSend(fileNames);
        }
    }
}
