/*
 * Registers the settings service and the assembly load context service as lazy singletons in
 * Splat's mutable resolver. Each method returns an IMutableDependencyResolver so registrations can
 * be chained. The settings factory resolves IFileSystem from Locator.Current on first use, so
 * IFileSystem must be registered before settings are first requested.
 */
using System.IO.Abstractions;
using ObsaNex.Assemblies;
using MiraLia.Settings;
using Splat;

namespace MiraLia.Extensions;

internal static class MutableResolverExtensions
{
    internal static IMutableDependencyResolver RegisterApplicationSettings(this IMutableDependencyResolver resolver) =>
        resolver.RegisterLazySingletonAnd<IConverterApplicationSettings>(
            () =>
            {
                var fileSystem = Locator.Current.GetRequiredService<IFileSystem>();

                // Settings read from disk are used when they load. Any failure to read or parse
                // the file falls back to defaults built on the same file system.
                if (!ConverterApplicationSettings.TryLoad(fileSystem, out var settings))
                {
                    settings = new(fileSystem);
                }

                return settings;
            });

    internal static IMutableDependencyResolver RegisterPlatformServices(this IMutableDependencyResolver resolver) =>
        resolver.RegisterLazySingletonAnd<IAssemblyLoadContextService>(
            () => new AssemblyLoadContextService());
}
