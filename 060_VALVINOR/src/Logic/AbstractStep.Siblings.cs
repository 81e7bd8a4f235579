using System;
using System.Linq;

namespace VALVINOR.Logic;

/// <summary>The sibling rules of the activities' AllowedPrecedingSiblings / AllowedSubsequentSiblings attributes.</summary>
public abstract partial class AbstractStep
{
    /// <summary>Whether this step may come right after <paramref name="previous"/> (an activity without the rule allows any).</summary>
    public bool CanFollow(AbstractStep previous) =>
        AllowedPrecedingSiblings is not { Count: > 0 } allowed || allowed.Any(t => t.IsAssignableFrom(SiblingType(previous)));

    /// <summary>Whether <paramref name="next"/> may come right after this step.</summary>
    public bool CanPrecede(AbstractStep next) =>
        AllowedSubsequentSiblings is not { Count: > 0 } allowed || allowed.Any(t => t.IsAssignableFrom(SiblingType(next)));

    private static Type SiblingType(AbstractStep step) => (step as ExecutableStep)?.ActivityType ?? step.GetType();
}
