/*
 * Identifies an MSAA element by XPath and supplies the WindowsDesktopProviderMSAA that the XPath
 * base class uses to turn the path back into an element.
 */
using System.Runtime.Serialization;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop.Core
{
    [DataContract]
    public sealed class DesktopElementXPathIdentifierMSAA : XPathSerializableIdentifier<DesktopUIElementMSAA>
    {
        protected override Win32VisualProviderBase<DesktopUIElementMSAA> GetVisualProvider()
        {
            return new WindowsDesktopProviderMSAA();
        }
    }
}
