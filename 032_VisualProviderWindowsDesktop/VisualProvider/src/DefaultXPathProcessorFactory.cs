using VALVINOR.XPath;
using VALVINOR.XPath.Recognize;

namespace VisualProvider;

/// <summary>
/// Leaves locator paths as the provider made them.
/// </summary>
public sealed class DefaultXPathProcessorFactory : IXPathProcessorFactory
{
    private static readonly IXPathProcessor Processor = new UnchangedXPathProcessor();

    public IXPathProcessor CreateXPathProcessor() => Processor;

    private sealed class UnchangedXPathProcessor : IXPathProcessor
    {
        public void ProcessXPath(XPathSettings xpathSettings) { }
    }
}
