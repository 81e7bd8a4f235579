using System.Threading;
using Web.Core;

namespace Activities.Web.Core.CoreBrowsers
{
    /// <summary>
    ///     Опции для создания браузера
    /// </summary>
    public sealed class CoreBrowserBuilderOptions
    {
        /// <summary>
        ///     CancellationToken для инициализации браузера
        /// </summary>
        public CancellationToken CancellationToken { get; set; } = CancellationToken.None;

        /// <summary>
        ///     Тип используемого браузера
        /// </summary>
        public BrowserType BrowserType { get; set; }

        /// <summary>
        ///     Url для навигации
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        ///     Таймаут для инициализации и навигации (мс)
        /// </summary>
        public int? Timeout { get; set; }

        /// <summary>
        ///     Аргументы запуска
        /// </summary>
        public string LaunchArguments { get; set; }

        /// <summary>
        ///     Заголовок вкладки для подключения
        /// </summary>
        public string TabHeader { get; set; }

        /// <summary>
        ///     Url вкладки для подключения
        /// </summary>
        public string TabUrl { get; set; }

        /// <summary>
        ///     ID вкладки для подключения
        /// </summary>
        public int? TabId { get; set; }

        /// <summary>
        ///     Запустить браузер в режиме инкогнито
        /// </summary>
        public bool IsIncognito { get; set; }
    }
}
