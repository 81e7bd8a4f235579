using Microsoft.Win32;
using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Registers native messaging host in windows registry
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal abstract class WindowsRegistryManifestRegistrator : ManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="WindowsRegistryManifestRegistrator"/> class.
        /// </summary>
        protected WindowsRegistryManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the HKEY_CURRENT_USER registry path for native messaging host key.
        /// </summary>
        protected abstract string RegistryKeyPath { get; }

        /// <summary>
        /// Registers the native host in windows registry.
        /// </summary>
        /// <exception cref="System.Security.SecurityException">The user does not have the permissions required to create the registry key.</exception>
        /// <exception type="System.UnauthorizedAccessException">The user does not have the necessary registry rights.</exception>
        protected override void RegisterCore(string manifestFilePath)
        {
            using RegistryKey regKey = Registry.CurrentUser.OpenSubKey(this.RegistryKeyPath, true) ?? Registry.CurrentUser.CreateSubKey(this.RegistryKeyPath, true);
            // The empty name sets the key's default value, which holds the full path of the
            // manifest file.
            regKey.SetValue("", manifestFilePath, RegistryValueKind.String);
        }

        /// <summary>
        /// Unregisters previously registered registry manifest.
        /// </summary>
        /// <exception cref="System.Security.SecurityException">The user does not have the permissions to write or delete the requested subkey, to call the <see cref="CreateSubKey(string,RegistryKeyPermissionCheck)" /> or <see cref="DeleteSubKeyTree(string,bool)" /> method directly or indirectly. </exception>
        public override void Unregister()
        {
            using RegistryKey? regKey = Registry.CurrentUser.OpenSubKey(this.RegistryKeyPath, true);

            // A missing key means nothing is registered, so unregistering returns quietly.
            if (regKey == null)
            {
                return;
            }

            // The empty name removes the key's default value written by RegisterCore.
            regKey.DeleteValue("", false);
        }
    }
}
