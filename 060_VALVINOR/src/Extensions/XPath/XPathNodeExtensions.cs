/*
 * Filters an XPath node's attributes by name.
 */
using System.Collections.Generic;
using System.Linq;
using VALVINOR.XPath;

namespace VALVINOR.Extensions.XPath;

public static class XPathNodeExtensions
{
    /// <summary>
    /// The cast makes this call bind to the ICollection overload; passing the string array as is
    /// would pick this same params overload again.
    /// </summary>
    public static IEnumerable<XPathAttribute> FindAttributesNamed(this XPathNode node, params string[] names)
        => FindAttributesNamed(node, (ICollection<string>)names);

    public static IEnumerable<XPathAttribute> FindAttributesNamed(this XPathNode node, ICollection<string> names)
    {
        // A node with no attribute collection yields an empty sequence. Filtering is lazy, so the
        // names are checked when the result is enumerated.
        return
            node.Attributes?
                .Where(attribute => names.Contains(attribute.Name))
            ?? Enumerable.Empty<XPathAttribute>();
    }
}
