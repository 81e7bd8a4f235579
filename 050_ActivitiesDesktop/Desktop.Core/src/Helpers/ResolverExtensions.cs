using Splat;

namespace Desktop.Core.Helpers;

public static class ResolverExtensions
{
    /// <summary>
    /// Resolves a registered service; a missing registration throws naming the type.
    /// </summary>
    public static T GetRequiredService<T>(this IReadonlyDependencyResolver resolver, string? contract = null)
        => resolver.GetService<T>(contract) ?? throw new InvalidOperationException($"Service of type {typeof(T)} is not registered.");
}
