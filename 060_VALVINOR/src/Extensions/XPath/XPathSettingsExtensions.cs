/*
 * Returns the last enabled node, or null when there are no nodes or none is enabled.
 */
using System.Linq;
using VALVINOR.XPath;

namespace VALVINOR.Extensions.XPath;

public static class XPathSettingsExtensions
{
    public static XPathNode? TakeLastEnabledNode(this XPathSettings settings)
    {
        return settings.Nodes?.LastOrDefault(node => node.IsEnabled);
    }
}
