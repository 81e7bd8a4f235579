using ChromeMessagingHost.Enums;
using ChromeMessagingHost.Manifests.Serialization;
using ChromeMessagingHost.Properties;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Registrator factory
    /// </summary>
    internal sealed class ManifestRegistratorFactory : IManifestRegistractorFactory
    {
        /// <summary>
        /// Serializer factory
        /// </summary>
        private readonly IManifestSerializerFactory _serializerFactory;
        /// <summary>
        /// Browser type
        /// </summary>
        private readonly Browser _browser;

        /// <summary>
        /// Initializes a new instance of <see cref="ManifestRegistratorFactory"/> class.
        /// </summary>
        /// <param name="serializerFactory">The serializer factory used to create manifest serializer.</param>
        public ManifestRegistratorFactory(IManifestSerializerFactory serializerFactory, Browser browser)
        {
            // The browser is fixed at construction, so each factory only ever produces
            // registrators for that one browser.
            this._serializerFactory = serializerFactory;
            _browser = browser;
        }

        /// <summary>
        /// Gets the proper registrator for current platform.
        /// </summary>
        /// <returns>Registrator for current platform</returns>
        public IManifestRegistrator GetRegistrator()
        {
            // The serializer is chosen before the platform check, so it is created even when the
            // switch below then throws.
            IManifestSerializer manifestSerializer = this._serializerFactory.GetSerializer(_browser);
            // Each case needs both the browser and the OS to match. Unknown throws
            // InvalidOperationException on any OS. A known browser on an OS other than Windows or
            // Linux, for example macOS, falls through to PlatformNotSupportedException.
            return _browser switch
            {
                Browser.Chrome when OperatingSystem.IsWindows() => new ChromeWindowsRegistryManifestRegistrator(manifestSerializer),
                Browser.Chrome when OperatingSystem.IsLinux() => new ChromiumLinuxManifestRegistrator(manifestSerializer),
                Browser.Firefox when OperatingSystem.IsWindows() => new FirefoxWindowsRegistryManifestRegistrator(manifestSerializer),
                Browser.Firefox when OperatingSystem.IsLinux() => new FirefoxLinuxManifestRegistrator(manifestSerializer),
                Browser.Yandex when OperatingSystem.IsWindows() => new YandexWindowsRegistryManifestRegistrator(manifestSerializer),
                Browser.Yandex when OperatingSystem.IsLinux() => new YandexLinuxManifestRegistrator(manifestSerializer),
                Browser.Unknown => throw new InvalidOperationException(Resources.Registrator_Exception_BrowserUnknown),
                _ => throw new PlatformNotSupportedException(),
            };
        }
    }
}
