/*
 * Single-method contract that processes XPathSettings and returns void.
 */
namespace VALVINOR.XPath.Recognize
{
    public interface IXPathProcessor
    {
        void ProcessXPath(XPathSettings xpathSettings);
    }
}
