/*
 * Points Splat's global locator at the given Microsoft service collection through a
 * MicrosoftResolver.
 */
using Microsoft.Extensions.DependencyInjection;
using Splat;

namespace Studio.DI
{
    public static class ResolverExtensions
    {
        public static void UseEvvivioStudioMicrosoftDependencyResolver(this IServiceCollection serviceCollection)
            => Locator.SetLocator(new MicrosoftResolver(serviceCollection));
    }
}
