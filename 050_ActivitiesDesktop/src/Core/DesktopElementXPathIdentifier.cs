/*
 * Identifier that stores an XPath and leaves resolving it to the XPathSerializableIdentifier base,
 * supplying only the visual provider to search with.
 */
using System.Runtime.Serialization;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop.Core
{
    [DataContract]
    public sealed class DesktopElementXPathIdentifier : XPathSerializableIdentifier<DesktopUIElementUIA3>
    {
        public DesktopElementXPathIdentifier()
        {
        }

        /// <summary>
        /// A new WindowsDesktopProvider is created on each call.
        /// </summary>
        protected override Win32VisualProviderBase<DesktopUIElementUIA3> GetVisualProvider() => new WindowsDesktopProvider();
    }
}
