using System;

namespace Activities.Web.Core.CoreBrowsers
{
    /// <summary>
    /// Исключение ядра Core Browser.
    /// </summary>
    public sealed class CoreBrowserException : Exception
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="message">Сообщение исключения</param>
        public CoreBrowserException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="message">Сообщение исключения</param>
        /// <param name="innerException">Внутренне исключение</param>
        public CoreBrowserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
