using System.Drawing;
using System.Runtime.Serialization;
using VALVINOR.XPath;
using VALVINOR.XPath.Recognize;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop.Core.Java
{
    /// <summary>
    /// Java paths are kept as the provider builds them.
    /// </summary>
    public sealed class JavaDesktopXPathProcessor : IXPathProcessorFactory, IXPathProcessor
    {
        public IXPathProcessor CreateXPathProcessor() => this;

        public void ProcessXPath(XPathSettings xpathSettings) { }
    }

    [DataContract]
    public sealed class JavaElementXPathIdentifier : XPathSerializableIdentifier<JavaElement>
    {
        protected override Win32VisualProviderBase<JavaElement> GetVisualProvider() => new JavaProvider();
    }

    internal static class RectangleExtensions
    {
        internal static Point Center(this Rectangle rectangle) => new(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);
    }
}
