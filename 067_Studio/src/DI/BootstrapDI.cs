using Activities.Interactive;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Logic.Interfaces;
using Desktop.Core;
using KeyboardLayouts;
using Microsoft.Extensions.DependencyInjection;
using ObsaNex.Assemblies;
using ObsaNex.Nuget;
using ReactiveUI;
using Splat;
using Studio.Assistive;
using Studio.GPT.JsonProvider;
using Studio.GPT.Serializer;
using Studio.Project;
using Studio.ViewModels;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views;
using Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Studio.DI;

/// <summary>
/// Startup wiring: Splat singletons, view/view-model pairs and the lookup table that picks a
/// property editor by type name.
/// </summary>
public static class BootstrapDI {

    /// <summary>
    /// Built-in editors by property type name. Entries added by reflection are cached here too, so
    /// each contract is scanned only once.
    /// </summary>
    private static readonly Dictionary<string, Func<IViewFor?>> _propertyViewResolvers = new(){
        {"String", () => new ExpressionStepListItemView() },
        {"Int32", () => new ExpressionStepListItemView() },
        {"Int64", () => new ExpressionStepListItemView() },
        {"Double", () => new ExpressionStepListItemView() },
        {"Single", () => new ExpressionStepListItemView() },
        {"Object", () => new ExpressionStepListItemView() },
        {"Enum", () => new EnumStepHostView() },
        {"Boolean", () => new BoolStepListItemView() },
        {"DateTime", () => new DateTimeStepListItemView() },
        {"Picture", () => new PictureStepListItemView() },
        {"ExcelCellRangeSelector", () => new ExcelCellRangeSelectorView() },
        {"ExcelCellSelector", () => new ExcelCellRangeSelectorView() }
    };

    private static Type? _defaultPropertyView = null;

#if BOOTSTRAPDI_SPLAT_INITIALIZE
    // Never called: registers through the Splat DI generator's no-op shells (SplatRegistrations); App.ConfigureServices
    // is the registration the program makes. RegisterMVVM and RegisterPropertyViews below are App's.
    public static void Initialize() {

        // Lazy singletons are created on first request and then shared for the whole session.
        SplatRegistrations.RegisterLazySingleton<IHttpClientService, HttpClientService>();
        SplatRegistrations.RegisterLazySingleton<INugetIconService, NugetIconService>();
        SplatRegistrations.RegisterLazySingleton<INugetService, NugetOrgService>();
        SplatRegistrations.RegisterLazySingleton<ILocalDependencyService, LocalDependencyService>();

        SplatRegistrations.RegisterLazySingleton<IScriptTemplateManager, ScriptTemplateManager>();
        SplatRegistrations.RegisterLazySingleton<IGptJsonProvider, GptJsonProvider>();
        SplatRegistrations.RegisterLazySingleton<IProjectTemplateManager, ProjectTemplateManager>();

        SplatRegistrations.RegisterLazySingleton<IGptSerializer, GptSerializer>();

        SplatRegistrations.RegisterLazySingleton<ILayoutSerializer, LayoutSerializer>();
        SplatRegistrations.RegisterLazySingleton<IRoslynPadHostProvider, RoslynPadHostProvider>();

        SplatRegistrations.RegisterLazySingleton<IKeyboardLayoutsWorker, WindowsKeyboardLayoutsWorker>();
        SplatRegistrations.RegisterLazySingleton<IMessage<MessageBox>, Interactive.WPF.MessageBox>();
        SplatRegistrations.RegisterLazySingleton<IMessage<InputBox>, Interactive.WPF.InputBox>();

        SplatRegistrations.RegisterLazySingleton<IAssemblyLoadContextService, AssemblyLoadContextService>();

        // Registered per request, so every resolve gets a fresh instance.
        SplatRegistrations.Register<DependencyManagerViewModel>();
        SplatRegistrations.Register<NugetManagerViewModel>();
        SplatRegistrations.Register<RestorePackageViewModel>();
        SplatRegistrations.Register<MainViewModel>();
        SplatRegistrations.Register<MainWindow>();
        // Must run after all registrations so they are wired into the container.
        SplatRegistrations.SetupIOC();
    }
#endif

    /// <summary>
    /// Registers every concrete IViewFor&lt;T&gt; implementation and its view model from the
    /// assembly; types without the interface are skipped.
    /// </summary>
    public static void RegisterMVVM(this IServiceCollection services, Assembly assembly) {

        foreach (var type in assembly.DefinedTypes) {

            if (type.IsAbstract) {
                continue;
            }

            var viewTypes = from t in type.ImplementedInterfaces
                            where t.Name.StartsWith("IViewFor") && t.IsGenericType
                            select t;

            var viewType = viewTypes.FirstOrDefault();

            if (viewType is null) {
                continue;
            }

            // SingleInstanceView marks views to be shared; all others are created per request.
            if (type.GetCustomAttribute<SingleInstanceViewAttribute>() is not null) {
                _ = services.AddSingleton((Type)type);
            } else {
                _ = services.AddTransient(type);
            }
            var vmType = viewType.GenericTypeArguments[0];
            // An abstract view model is skipped, but the view itself stays registered.
            if (vmType.IsAbstract) {
                continue;
            }
            _ = services.AddTransient(vmType);
        }
    }

    public static void RegisterPropertyViews(this IServiceCollection services) {
        // Fallback for contracts missing from the table: finds a type whose PropertyView attribute
        // lists the contract, caches a resolver for it and returns an instance.
        IViewFor? TryResolvePropertyViewByReflection(string contract) {
            void AddResolver(string c, Type f) => _propertyViewResolvers.Add(c, () => Locator.Current.GetService(f) as IViewFor);

            // GetCallingAssembly is evaluated inside the resolver lambda, so the assembly scanned
            // depends on who calls it, not on the assembly that registered it.
            var candidate = (from x in Assembly.GetCallingAssembly().GetTypes()
                             where x.GetCustomAttributes<PropertyViewAttribute>(false).Any()
                             select x).ToList();

            foreach (var type in candidate) {
                var attr = Attribute.GetCustomAttribute(type, typeof(PropertyViewAttribute)) as PropertyViewAttribute;

                if (attr is not null && attr.PropertyViewTypes.Contains(contract)) {

                    if (Locator.Current.GetService(type) is not IViewFor) {
                        // Registers the view as IViewFor when the locator can't yet produce it by
                        // its type.
                        Locator.CurrentMutable.Register<IViewFor>(() => Locator.Current.GetService(type) as IViewFor);
                    }

                    AddResolver(contract, type);
                    return Locator.Current.GetService(type) as IViewFor;
                }
            }

            // The default view type is looked up once and cached in _defaultPropertyView; when
            // none exists, null is returned and nothing is cached for the contract.
            var defaultPropertyView = _defaultPropertyView ?? GetPropertyDefaultView();
            if (defaultPropertyView is not null) {
                AddResolver(contract, defaultPropertyView);
                return Locator.Current.GetService(defaultPropertyView) as IViewFor;
            }
            return null;
        }

        // A new resolver per request, but all share the static table, so a contract cached once is
        // used by every later resolver.
        _ = services.AddTransient<App.PropertyViewResolver>(_ => new App.PropertyViewResolver(contract => {
            return _propertyViewResolvers.TryGetValue(contract, out var func)
                ? func()
                : TryResolvePropertyViewByReflection(contract);
        }));

    }

    private static Type? GetPropertyDefaultView() {

        // Assigns and returns the first type marked PropertyDefaultView, or null.
        return _defaultPropertyView = Assembly.GetCallingAssembly().GetTypes().ToList().Find(x => x.GetCustomAttributes<PropertyDefaultViewAttribute>(false).Any());

    }
}
