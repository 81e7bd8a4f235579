/*
 * Returns a table view of a JavaElement whose node is a context node that supports accessible
 * tables. Otherwise it returns null, including for a null element.
 */
using WindowsAccessBridgeInterop;

namespace Activities.Desktop.Core.Java
{
    internal static class JavaElementExtensions
    {
        internal static JavaTableElement? AsTable(this JavaElement element)
            => element?.Node is AccessibleContextNode ctxNode && ctxNode.SupportsAccessibleTable()
                ? new JavaTableElement(ctxNode)
                : null;
    }
}
