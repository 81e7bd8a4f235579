/*
 * Fluent registration helpers on Splat's mutable resolver. RegisterVisualProviders scans every
 * loaded assembly by reflection for concrete IVisualProvider types that have a public
 * parameterless constructor. It registers a factory delegate for each one, keyed by the type's
 * full name, then registers the Citrix generic wrapper closed over each of them. Several factories
 * call Locator.Current when they run, not when they are registered. Their dependencies, such as
 * the object serializer and the script document view collection, must therefore be registered
 * before the services are first resolved.
 */
using Studio.Assistive;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces;
using Citrix = CitrixVisualProvider;
using Serializer = CitrixSerializer;
using VALVINOR.Remote.Serialization;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Studio;
using ObsaNex.Assemblies;
using System.Runtime.Versioning;
using Microsoft.Extensions.DependencyInjection;
using VALVINOR.Extensions;
using VisualProvider;
using Studio.GPT.Serializer;
using Studio.Project;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;

namespace Splat
{
    internal static class MutableResolverExtensions
    {
        /// <summary>
        /// Removes the current registration for T under the given contract and hands the resolver
        /// back so further calls can be chained.
        /// </summary>
        internal static IMutableDependencyResolver UnregisterCurrentAnd<T>(
            this IMutableDependencyResolver resolver,
            string contract = null)
        {
            resolver.UnregisterCurrent(typeof(T), contract);
            return resolver;
        }

        internal static IMutableDependencyResolver RegisterObjectSerializer(
            this IMutableDependencyResolver resolver)
        {
            return resolver.RegisterLazySingletonAnd<IObjectSerializer>(
                () => Serializer.CitrixSerializer.SerializerLazy.Value);
        }

        internal static IMutableDependencyResolver RegisterVisualProviders(
            this IMutableDependencyResolver resolver,
            AppDomain appDomain)
        {
            // Collects the provider types that gained a parameterless factory; they are later used
            // as generic arguments for the wrappers in providerTypes.
            var targetTypes = new List<Type>();

            // Holds open generic wrapper types; each one is closed over every type in targetTypes.
            var providerTypes = new List<Type>()
            {
                typeof(Citrix::CitrixVisualProvider<>)
            };

            foreach (var assembly in appDomain.GetAssemblies())
            {
                try
                {
                    // GetExportedTypes can throw, for example on dynamic assemblies or ones whose
                    // dependencies fail to load; the outer catch skips that assembly and the scan
                    // continues.
                    var types = assembly.GetExportedTypes();

                    foreach (var type in types)
                    {
                        try
                        {
                            var typeInfo = type.GetTypeInfo();
                            // IsAbstract also excludes interfaces. GetInterfaces includes
                            // interfaces inherited from base types.
                            if (!typeInfo.IsAbstract &&
                                type.GetInterfaces().Contains(typeof(IVisualProvider)))
                            {
                                // A type has at most one parameterless constructor, so this loop
                                // registers each qualifying type at most once.
                                foreach (var constructorInfo in type.GetConstructors(
                                        BindingFlags.Public | BindingFlags.Instance))
                                {
                                    Func<IVisualProvider> getter = null;
                                    var parameterInfos = constructorInfo.GetParameters();

                                    if (parameterInfos.Length == 0)
                                    {
                                        // The registered constant is this delegate, not a
                                        // provider. Every call to it creates a fresh instance.
                                        getter = () => (IVisualProvider)Activator.CreateInstance(type);
                                        targetTypes.Add(type);
                                    }

                                    if (getter != null)
                                    {
                                        // Registered as Func<IVisualProvider> under the type's
                                        // full name, so callers look a provider up by that name.
                                        resolver.RegisterConstant(getter, type.FullName);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Solution: Ignore
                        }
                    }
                }
                catch (Exception ex)
                {
                    //This exception is raised when GetExportedTypes fail.
                }
            }

            foreach (var providerType in providerTypes)
            {
                foreach (var targetType in targetTypes)
                {
                    // For example, a found provider type T gives CitrixVisualProvider<T>. That
                    // closed type's FullName, which carries the generic argument's
                    // assembly-qualified name, becomes the contract.
                    var type = providerType.MakeGenericType(targetType);
                    // The serializer is fetched from Locator.Current on each call, so
                    // RegisterObjectSerializer must have run before any of these delegates is
                    // invoked. Each lambda captures its own per-iteration type variable.
                    resolver.RegisterConstant<Func<IVisualProvider>>(
                        () => (IVisualProvider)Activator.CreateInstance(
                            type,
                            Locator.Current.GetService<IObjectSerializer>()),
                        type.FullName);
                }
            }

            return resolver;
        }

        internal static IMutableDependencyResolver RegisterScriptDocumentViewCollection(this IMutableDependencyResolver resolver)
        {
            return resolver.RegisterLazySingletonAnd<IScriptDocumentViewCollection>(() => new WpfScriptDocumentViewCollection());
        }

        internal static IMutableDependencyResolver RegisterScriptVisualStateManager(this IMutableDependencyResolver resolver)
        {
            // The document view collection is looked up through Locator.Current when this factory
            // runs. RegisterScriptDocumentViewCollection must therefore be registered by then.
            return resolver.RegisterLazySingletonAnd<IScriptVisualStateManager>(() => new WpfScriptVisualStateManager(Locator.Current.GetRequiredService<IScriptDocumentViewCollection>()));
        }

        internal static IMutableDependencyResolver RegisterStudioPlatformOptions(this IMutableDependencyResolver resolver)
        {
            return resolver.RegisterLazySingletonAnd<IStudioPlatformOptions>(() => new WpfStudioPlatformOptions());
        }

        internal static IMutableDependencyResolver RegisterNotificationManager(this IMutableDependencyResolver resolver)
        {
            return resolver.RegisterLazySingletonAnd<Studio.Notifications.IStudioNotificationManager>(() => new Studio.Notifications.StudioNotificationManager());
        }

        internal static IMutableDependencyResolver RegisterNotificationHandlerContainer(this IMutableDependencyResolver resolver)
        {
            // The container is built with exactly one handler, for invalid-licence notifications.
            return resolver.RegisterLazySingletonAnd<Studio.Notifications.Handlers.IStudioNotificationHandlerContainer>(() =>
            {
                var container = new Studio.Notifications.Handlers.StudioNotificationHandlerContainer();
                container.AddHandler(new Studio.Notifications.Handlers.InvalidLisenceNotificationHandler());
                return container;
            });
        }

        internal static IMutableDependencyResolver RegisterFeatureFlags(this IMutableDependencyResolver resolver)
        {
            // Uses RegisterAnd instead of a lazy singleton; the factory returns
            // RpaFeatureManager.Default each time it is called.
            return resolver.RegisterAnd<CodeContractor.FeatureManagement.IRpaFeatureManager>(() => CodeContractor.FeatureManagement.RpaFeatureManager.Default);
        }

        internal static IMutableDependencyResolver RegisterSolutionGenerator(this IMutableDependencyResolver resolver)
        {
            return resolver.RegisterLazySingletonAnd<ISolutionGenerator>(() => new SolutionGenerator());
        }

        internal static IMutableDependencyResolver RegisterFileSystem(this IMutableDependencyResolver resolver)
        {
            // The ScriptTemplateManager set up in SplatRegistrations resolves this IFileSystem.
            return resolver.RegisterLazySingletonAnd<System.IO.Abstractions.IFileSystem>(() => new System.IO.Abstractions.FileSystem());
        }

        internal static IMutableDependencyResolver RegisterProcessFunctions(this IMutableDependencyResolver resolver)
        {
            return resolver.RegisterLazySingletonAnd<ObsaNex.Helpers.IProcessFunctions>(() => new ObsaNex.Helpers.WindowsProcessFunctions());
        }
    }
}
