// Stands for Splat.Microsoft.Extensions.DependencyInjection (package not served): the two entry points the callers use.
using Microsoft.Extensions.DependencyInjection;

namespace Splat.Microsoft.Extensions.DependencyInjection;

public static class SplatMicrosoftExtensions
{
    /// <summary>Points Splat's Locator at a resolver that registers into <paramref name="services"/>.</summary>
    public static void UseMicrosoftDependencyResolver(this IServiceCollection services)
        => Locator.SetLocator(new MicrosoftDependencyResolver(services));

    /// <summary>Points Splat's Locator at the built <paramref name="provider"/>.</summary>
    public static void UseMicrosoftDependencyResolver(this IServiceProvider provider)
    {
        if (Locator.CurrentMutable is MicrosoftDependencyResolver resolver)
            resolver.UpdateContainer(provider);
        else
            Locator.SetLocator(new MicrosoftDependencyResolver(provider));
    }
}
