/*
 * Ties the XPath identifier to SAP GUI: whenever the base class asks for a visual provider, it
 * gets a newly created SapGuiProvider.
 */
using sapfewse;
using System.Runtime.Serialization;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop.Core.Sap
{
    [DataContract]
    public sealed class SapGuiElementXPathIdentifier : XPathSerializableIdentifier<SapGuiElement>
    {

        public SapGuiElementXPathIdentifier() { }

        protected override Win32VisualProviderBase<SapGuiElement> GetVisualProvider()
        {
            return new SapGuiProvider();
        }
    }
}
