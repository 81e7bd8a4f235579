/*
 * Wires the studio's view models, main window and services into Splat's Locator.CurrentMutable.
 * Dependencies are read from the resolver passed to SetupIOC, or from Locator.GetLocator(), and
 * only when a factory runs. Most services are wrapped in a Lazy and registered twice, once as the
 * Lazy and once as its Value, so every resolve returns the same instance. Because lookups happen
 * late, order inside SetupIOCInternal does not matter, but every referenced service must be
 * registered before first use.
 */
using Splat;
using Studio.Assistive;
using Studio.GPT.Serializer;
using Studio.Notifications;
using Studio.Notifications.Handlers;
using Studio.Project;
using Studio.ViewModels;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces;
using Studio.Views;
using System;
using System.Reactive.Subjects;
using System.Threading;
using ObsaNex.Assemblies;
using System.Windows;
using System.Runtime.Versioning;
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using VisualProvider;
using Studio.GPT.JsonProvider;
using Activities.Interactive;
using VALVINOR.Master.Projects;
using KeyboardLayouts;

namespace Splat
{
    internal static class SplatRegistrations
    {
        public static void Register<TInterface, TConcrete>()
        {
        }

        public static void Register<TInterface, TConcrete>(
            string contract)
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>()
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>(
            LazyThreadSafetyMode mode)
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>(
            string contract)
        {
        }

        public static void RegisterLazySingleton<TInterface, TConcrete>(
          string contract, LazyThreadSafetyMode mode)
        {
        }

        public static void Register<T>()
        {
        }

        public static void Register<T>(string contract)
        {
        }

        public static void RegisterLazySingleton<T>()
        {
        }

        public static void RegisterLazySingleton<T>(string contract)
        {
        }

        /// <summary>
        /// Forwards to Locator.CurrentMutable, so every resolve of T returns this same instance.
        /// </summary>
        public static void RegisterConstant<T>(T instance)
        {
            Locator.CurrentMutable.RegisterConstant(instance);
        }
        public static void RegisterConstant<T>(T instance, string contract)
        {
            Locator.CurrentMutable.RegisterConstant(instance, contract);
        }
        
        /// <summary>
        /// Resolves dependencies from the locator returned by Locator.GetLocator().
        /// </summary>
        public static void SetupIOC()
        {
            SetupIOCInternal(Locator.GetLocator());
        }

        /// <summary>
        /// Lets the caller choose where dependencies are read from; registrations still go to
        /// Locator.CurrentMutable.
        /// </summary>
        public static void SetupIOC(IDependencyResolver resolver)
        {
            SetupIOCInternal(resolver);
        }

        private static void SetupIOCInternal(IDependencyResolver resolver)
        {
            // Register calls the factory on each resolve, so every request gets a new view model
            // built from services looked up at that moment. Splat's GetService yields null for an
            // unregistered service.
            Locator.CurrentMutable.Register(
                () => new DependencyManagerViewModel(
                    resolver.GetService<ObsaNex.Nuget.ILocalDependencyService>(),
                    resolver.GetService<Studio.Assistive.IRoslynPadHostProvider>(),
                    resolver.GetService<ObsaNex.Assemblies.IAssemblyLoadContextService>()));

            Locator.CurrentMutable.Register(
                () => new NugetManagerViewModel(
                    resolver.GetService<ObsaNex.Nuget.INugetService>(),
                    resolver.GetService<ObsaNex.Nuget.INugetIconService>(),
                    resolver.GetService<ObsaNex.Assemblies.IAssemblyLoadContextService>()));

            Locator.CurrentMutable.Register(
                () => new RestorePackageViewModel(
                    resolver.GetService<ObsaNex.Nuget.INugetService>(),
                    resolver.GetService<ObsaNex.Nuget.ILocalDependencyService>()));

            // Platform options, visual state manager and solution generator come from the
            // MutableResolverExtensions registrations; the remaining services are registered below
            // or elsewhere.
            Locator.CurrentMutable.Register(
                () => new MainViewModel(
                    resolver.GetService<Studio.IStudioPlatformOptions>(),
                    resolver.GetService<Studio.Assistive.IScriptVisualStateManager>(),
                    resolver.GetService<Studio.Project.IScriptTemplateManager>(),
                    resolver.GetService<Studio.Project.IProjectTemplateManager>(),
                    resolver.GetService<VALVINOR.Master.Projects.IMasterProjects>(),
                    resolver.GetService<Studio.Notifications.IStudioNotificationManager>(),
                    resolver.GetService<Studio.Notifications.Handlers.IStudioNotificationHandlerContainer>(),
                    resolver.GetService<Studio.Assistive.IRoslynPadHostProvider>(),
                    resolver.GetService < Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces.ISolutionGenerator>(),
                    resolver.GetService<Studio.Assistive.ILayoutSerializer>()
                    )
                );

            // Each resolve creates a new MainWindow.
            Locator.CurrentMutable.Register(() => new MainWindow());

            //HTTP
            {
                // Both registrations return the same object, so the service behaves as a singleton
                // even though it goes through transient Register. The default Lazy mode runs the
                // constructor once, even under concurrent first access. The service type is
                // inferred from each lambda's return type.
                var instance = new Lazy<ObsaNex.Nuget.IHttpClientService>(
                    () => new ObsaNex.Nuget.HttpClientService());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                // The HTTP client service is resolved only when Value is first read, so its
                // registration above is in place by then.
                var instance = new Lazy<ObsaNex.Nuget.INugetIconService>(
                    () => new ObsaNex.Nuget.NugetIconService(
                        resolver.GetService<ObsaNex.Nuget.IHttpClientService>()));
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                // NugetOrgService backs INugetService and pulls in the icon service and the local
                // dependency service lazily.
                var instance = new Lazy<ObsaNex.Nuget.INugetService>(
                    () => new ObsaNex.Nuget.NugetOrgService(
                        resolver.GetService<ObsaNex.Nuget.INugetIconService>(),
                        resolver.GetService<ObsaNex.Nuget.ILocalDependencyService>()));
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                // Needs the assembly load context service, which is registered further down. This
                // works only because the lookup waits until Value is read.
                var instance = new Lazy<ObsaNex.Nuget.ILocalDependencyService>(
                    () => new ObsaNex.Nuget.LocalDependencyService(
                        resolver.GetService<ObsaNex.Nuget.IHttpClientService>(),
                        resolver.GetService<ObsaNex.Assemblies.IAssemblyLoadContextService>()));
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            //File
            {
                // Reads the IFileSystem registered by RegisterFileSystem.
                var instance = new Lazy<Studio.Project.IScriptTemplateManager>(() => new Studio.Project.ScriptTemplateManager(
                        resolver.GetService<System.IO.Abstractions.IFileSystem>()));
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            // GPT
            {
                var instance = new Lazy<Studio.GPT.JsonProvider.IGptJsonProvider>(() => new Studio.GPT.JsonProvider.GptJsonProvider());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }

            {
                var instance = new Lazy<Studio.Project.IProjectTemplateManager>(() => new Studio.Project.ProjectTemplateManager());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                var instance = new Lazy<Studio.GPT.Serializer.IGptSerializer>(() => new Studio.GPT.Serializer.GptSerializer());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                var instance = new Lazy<Studio.Assistive.ILayoutSerializer>(() => new Studio.Assistive.LayoutSerializer());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                // Shares the single assembly load context service with the dependency and NuGet
                // services.
                var instance = new Lazy<Studio.Assistive.IRoslynPadHostProvider>(() => new Studio.Assistive.RoslynPadHostProvider(
                    resolver.GetService<ObsaNex.Assemblies.IAssemblyLoadContextService>()));
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                var instance = new Lazy<KeyboardLayouts.IKeyboardLayoutsWorker>(() =>
                    new KeyboardLayouts.WindowsKeyboardLayoutsWorker());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                // The WPF MessageBox is registered under the IMessage contract that is keyed by
                // the Activities.Interactive MessageBox type.
                var instance = new Lazy<VALVINOR.Core.IMessage<Activities.Interactive.MessageBox>> (() => new Interactive.WPF.MessageBox());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                var instance = new Lazy<VALVINOR.Core.IMessage<Activities.Interactive.InputBox>>(() => new Interactive.WPF.InputBox());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
            {
                // All consumers resolve this through the same Lazy, so they share one
                // AssemblyLoadContextService instance.
                var instance = new Lazy<ObsaNex.Assemblies.IAssemblyLoadContextService>(() => new AssemblyLoadContextService());
                Locator.CurrentMutable.Register(() => instance);
                Locator.CurrentMutable.Register(() => instance.Value);
            }
        }
    }

	/// <summary>
	/// Marker attribute with no members, allowed only on properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal class DependencyInjectionPropertyAttribute : Attribute
	{
	}

	/// <summary>
	/// Marker attribute with no members, allowed only on constructors.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor)]
	internal class DependencyInjectionConstructorAttribute : Attribute
	{
    }
}
