/*
 * Declares the contract for a factory that returns a manifest registrator.
 */
using ChromeMessagingHost.Manifests.Registration;

namespace ChromeMessagingHost.Manifests.Registration
{
    internal interface IManifestRegistractorFactory
    {
        IManifestRegistrator GetRegistrator();
    }
}
