/*
 * Factory contract whose one method returns an IXPathProcessor.
 */
namespace VALVINOR.XPath.Recognize
{
    public interface IXPathProcessorFactory
    {
        IXPathProcessor CreateXPathProcessor();
    }
}
