using Splat;

namespace VALVINOR.Extensions;

public static class ResolverExtensions
{
    /// <summary>
    /// Resolves a registered service; a missing registration throws naming the type instead of
    /// yielding null.
    /// </summary>
    public static T GetRequiredService<T>(this IReadonlyDependencyResolver resolver, string? contract = null)
    {
        var service = resolver.GetService<T>(contract);
        if (service is null)
        {
            throw new InvalidOperationException($"Service of type {typeof(T)} is not registered.");
        }

        return service;
    }
}
