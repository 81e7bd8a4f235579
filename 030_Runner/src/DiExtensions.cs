/*
 * Registers the app's main window, view models and services in a dependency-injection container
 * through one extension method, which has to run before the service provider is built. Most
 * entries are singletons, so every resolver shares one instance. The web-host socket service is
 * registered once as a concrete type and then exposed under three interfaces, all backed by that
 * same object. One view model is transient and one is scoped.
 */
using ActivitiesInteractive;
using VALVINOR.Master;
using InteractiveRunner;
using InteractiveRunner.Services.PipeCalltoRunner;
using InteractiveRunner.Services.WebStart;
using Material.Styles.Themes;
using Microsoft.Extensions.DependencyInjection;
using Evvivio.Common;
using Evvivio.Common.Services;
using ObsaNex.Assemblies;
using ObsaNex.Helpers.Pipes.Services;
using ObsaNex.Logs;
using ObsaNex.WebServices.Clients;
using Robot.Core;
using Runner.Core;
using Runner.Core.History.Files;
using Runner.Core.Models.Connections;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Services.CommandManagerService;
using Runner.Core.Services.PipeCalltoRunner;
using Runner.Core.Services.ProcessService;
using Runner.Core.Services.ScopeManagerService;
using Runner.Core.Settings;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Controls;
using Runner.Core.ViewModels.Parameters;
using Runner.Views;


namespace Runner
{
    public static class DiExtensions
    {
        /// <summary>
        /// Extension on IServiceCollection, so callers write services.ConfigureServices(). Each
        /// service type is registered once here, so no later line overrides an earlier one.
        /// </summary>
        public static void ConfigureServices(this IServiceCollection services)
        {
            // As a singleton, the window is built once and every resolution returns that same
            // instance.
            services.AddSingleton<MainWindow>();
            services.AddSingleton<MainWindowViewModel>();
            services.AddSingleton<IContactService, ContactService>();
            services.AddSingleton<IHistoryService, HistoryInFiles>();
            services.AddSingleton<IRobotExtended, RobotCoreExecutor>();
            services.AddSingleton<ISettings, Settings>();
            services.AddSingleton<IGlobalSettingsService, GlobalSettingsService>();
            services.AddSingleton<IRobotLaunchService, RobotLaunchService>();
            services.AddSingleton<ICommandExecutionService, CommandExecutionService>();
            services.AddSingleton<IUnreadMessageService, UnreadMessageService>();
            // This interface comes from the imported namespaces, not from ObsaNex.Nuget. The two
            // are separate service types, so the NuGet registration below does not replace this
            // one.
            services.AddSingleton<IHttpClientService, HttpClientService>();
            services.AddSingleton<IHyperlinkService, HyperlinkService>();
            services.AddSingleton<ILicenseService, LicenseService>();
            services.AddSingleton<IRunnerConnectionsService, RunnerConnectionsService>();
            services.AddSingleton<IMasterConnection, RunnerActivitiesConnection>();
            services.AddSingleton<IParameterService, ParameterService>();
            services.AddSingleton<ISystemMessagesService, SystemMessagesService>();
            services.AddSingleton<IAssemblyLoadContextService, AssemblyLoadContextService>();
            // 009's dependency services, as Studio registers them: StartTaskCommand and ContactService hand them the
            // Master's token and address, and the robot restores a project's dependencies through them.
            services.AddSingleton<ObsaNex.Nuget.IHttpClientService, ObsaNex.Nuget.HttpClientService>();
            services.AddSingleton<ObsaNex.Nuget.INugetIconService, ObsaNex.Nuget.NugetIconService>();
            services.AddSingleton<ObsaNex.Nuget.INugetService, ObsaNex.Nuget.NugetOrgService>();
            services.AddSingleton<ObsaNex.Nuget.ILocalDependencyService, ObsaNex.Nuget.LocalDependencyService>();
            // The concrete singleton holds the shared state, and the interfaces below forward to
            // it.
            services.AddSingleton<WebHostMessageSocketService>();
            // The factory returns the already-registered instance. A plain
            // AddSingleton<IWebHostMessageService, WebHostMessageSocketService>() would create a
            // second, independent socket service.
            services.AddSingleton<IWebHostMessageService>(provider => provider.GetRequiredService<WebHostMessageSocketService>());
            services.AddSingleton<IWebHostBindCommand>(provider => provider.GetRequiredService<WebHostMessageSocketService>());
            services.AddSingleton<IWebHostInstanceMessageService>(provider => provider.GetRequiredService<WebHostMessageSocketService>());
            // Transient, so each resolution creates a new view model.
            services.AddTransient<BaloonTextViewModel>();
            // Scoped, so there is one instance per created scope rather than one for the whole
            // app.
            services.AddScoped<ParametersViewModel>();
        }
    }
}
