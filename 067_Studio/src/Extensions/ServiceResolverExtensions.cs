/*
 * Extension methods that add the studio's services to a dependency injection collection, each
 * returning the collection so calls can be chained. Most register one interface against a WPF
 * implementation as a singleton. RegisterVisualProviders instead finds provider types by
 * reflection over the assemblies loaded at call time and also registers a closed generic wrapper
 * for each one found.
 */
#nullable enable

using System;
using System.IO.Abstractions;
using System.Windows;
using CitrixSerializer;
using CitrixVisualProvider;
using CodeContractor.FeatureManagement;
using Microsoft.Extensions.DependencyInjection;
using VisualProvider;
using Studio.Assistive;
using Studio.Core.ProjectApi;
using Studio.Notifications.Handlers;
using Studio.Project.Helpers;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces;

namespace Studio.Extensions
{
    public static class ServiceResolverExtensions
    {
        internal static IServiceCollection RegisterObjectSerializer(this IServiceCollection services)
        {
            // The factory hands out the shared instance held by the serializer's own Lazy, so the
            // container and direct users of SerializerLazy share one object.
            return services
                .AddSingleton<VALVINOR.Remote.Serialization.IObjectSerializer>(sr => CitrixSerializer.CitrixSerializer.SerializerLazy.Value);
        }

        internal static IServiceCollection RegisterVisualProviders(this IServiceCollection services, AppDomain appDomain)
        {
            // Maintain a list of exported types implementing VisualProvider.IVisualProvider
            var exportedTypes = new System.Collections.Generic.List<Type>();

            // Generic visual provider classes could not be easily inferred
            var genericVisualProviders = new System.Collections.Generic.List<Type>
            {
                typeof(CitrixVisualProvider<>)
            };

            // Only assemblies already loaded into the domain are scanned; assemblies loaded later
            // are not picked up.
            foreach (var assembly in appDomain.GetAssemblies())
            {
                // Assemblies whose exported types cannot be listed are skipped silently, as are
                // types that fail inspection inside.
                try
                {
                    // Iterate over all exported types (to support for generic types' definitions) in the assembly
                    foreach (var type in assembly.GetExportedTypes())
                    {
                        try
                        {
#pragma warning disable CS8604  // Possible null reference argument. (False alarm)
                            // GetInterfaces includes interfaces inherited through base classes,
                            // and IsAbstract also excludes interfaces, so only concrete classes
                            // match.
                            if (!type.IsAbstract
                                && Array.Exists(type.GetInterfaces(), intf => intf == typeof(IVisualProvider)))
                            {
                                // Until we find a parameterless constructor
                                foreach (var ctor in type.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                                {
                                    // Types without a public parameterless constructor are
                                    // skipped; the break stops a type from being registered twice.
                                    if (ctor.GetParameters().Length == 0)
                                    {
                                        // The type is registered as itself, not as
                                        // IVisualProvider, so consumers resolve it by its concrete
                                        // type.
                                        services.AddSingleton(type);
                                        exportedTypes.Add(type);
                                        break;
                                    }
                                }
                            }
#pragma warning restore CS8604
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Register generic visual provider types for each exported concrete type implementing VisualProvider.IVisualProvider
            foreach (var genericVisualProvider in genericVisualProviders)
            {
                foreach (var exportedType in exportedTypes)
                {
                    // With one generic definition and three providers found, this adds three
                    // closed generic registrations, one per provider.
                    var realType = genericVisualProvider.MakeGenericType(exportedType);
                    services.AddSingleton(realType);
                }
            }

            return services;
        }

        internal static IServiceCollection RegisterScriptDocumentViewCollection(this IServiceCollection services)
        {
            return services.AddSingleton<IScriptDocumentViewCollection, WpfScriptDocumentViewCollection>();
        }

        internal static IServiceCollection RegisterScriptVisualStateManager(this IServiceCollection services)
        {
            return services.AddSingleton<IScriptVisualStateManager, WpfScriptVisualStateManager>();
        }

        internal static IServiceCollection RegisterStudioPlatformOptions(this IServiceCollection services)
        {
            return services.AddSingleton<IStudioPlatformOptions, WpfStudioPlatformOptions>();
        }

        /// <summary>
        /// A factory is registered rather than the manager itself, so consumers call it to get the
        /// default manager when needed.
        /// </summary>
        internal static IServiceCollection RegisterFeatureFlags(this IServiceCollection services)
        {
            // Just return the default Feature flag
            return services.AddSingleton<Func<IRpaFeatureManager>>(() => RpaFeatureManager.Default);
        }

        internal static IServiceCollection RegisterSolutionGenerator(this IServiceCollection services)
        {
            return services.AddSingleton<ISolutionGenerator, ViewModels.ProjectScreen.Tools.ProjectVSTemplate.SolutionGenerator>();
        }

        internal static IServiceCollection RegisterFileSystem(this IServiceCollection services)
        {
            // Registered as a singleton, so every consumer gets the same instance.
            return services.AddSingleton<IFileSystem, FileSystem>();
        }

        internal static IServiceCollection RegisterNotificationHandlerContainer(this IServiceCollection services)
        {
            // The container is built on first resolve, with its two handlers added in this fixed
            // order.
            return services.AddSingleton<IStudioNotificationHandlerContainer>(sr =>
            {
                var container = new StudioNotificationHandlerContainer();
                container.AddHandler(new InvalidLisenceNotificationHandler());
                container.AddHandler(new ClipboardErrorNotificationHandler());
                return container;
            });
        }

        internal static IServiceCollection RegisterClipBoardListener(this IServiceCollection services)
        {
            // Resolving may happen off the UI thread, so Dispatcher.Invoke reads MainWindow on the
            // UI thread and blocks until it returns; the main window must exist at resolve time.
            return services.AddSingleton<IClipboardListener>(sp =>
                new WindowsClipboardListener(Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow)));
        }
    }
}
