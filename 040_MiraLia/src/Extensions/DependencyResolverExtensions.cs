/*
 * Adds a lookup to Splat's read-only resolver that returns the service registered for a type and
 * optional contract, or throws InvalidOperationException when none is found.
 */
using Splat;

namespace MiraLia.Extensions;

internal static class DependencyResolverExtensions
{
    internal static T GetRequiredService<T>(this IReadonlyDependencyResolver resolver, string? contract = null)
    {
        var service = resolver.GetService<T>(contract);
        if (service is null)
        {
            throw new InvalidOperationException($"Service of type {typeof(T)} is not registered.");
        }

        return service;
    }
}
