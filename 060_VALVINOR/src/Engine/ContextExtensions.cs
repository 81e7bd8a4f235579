/*
 * Converts a sequence of context variables into a ContextSnapshot, adding each name and value in
 * enumeration order, and presizes it only when the count is known without enumerating.
 */
using VALVINOR.Collections;

namespace VALVINOR.Engine;

public static class ContextExtensions
{
    public static ContextSnapshot ToSnapshot(this IEnumerable<ContextVariable> context)
    {
        if (!context.TryGetNonEnumeratedCount(out int count))
        {
            count = 0;
        }
        var snapshot = new ContextSnapshot(count);
        foreach (ContextVariable variable in context)
        {
            snapshot.Add(variable.Name, variable.Value);
        }
        return snapshot;
    }
}
