using System.IO.Abstractions;
using System.Globalization;
using System.Windows;
using MiraLia.Extensions;
using MiraLia.Settings;
using NLog;
using NLog.Targets;
using ReactiveUI;
using Splat;

namespace MiraLia;

/// <summary>
/// Entry of the converter: logging into the local application data folder, Splat registrations
/// (file system, settings, assembly resolving) and the saved interface language, then the main window.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// The converter's folder under local application data; the logs are written here.
    /// </summary>
    public static readonly string AppDataConverterPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "EVVIVIO",
        "EVVIVIO Converter");

    protected override void OnStartup(StartupEventArgs e)
    {
        var config = new NLog.Config.LoggingConfiguration();
        config.AddRuleForAllLevels(new FileTarget("file")
        {
            FileName = Path.Combine(AppDataConverterPath, "Converter ${shortdate}.log"),
            Layout = "${longdate} ${level} ${message} ${exception:format=tostring}"
        });
        LogManager.Configuration = config;

        Locator.CurrentMutable
            .RegisterLazySingletonAnd<IFileSystem>(() => new FileSystem())
            .RegisterApplicationSettings()
            .RegisterPlatformServices();

        if (Locator.Current.GetService<ObsaNex.Assemblies.IAssemblyLoadContextService>() is { } service)
        {
            AppDomain.CurrentDomain.AssemblyResolve += service.AssemblyResolver;
        }

        // The saved language applies to every resource lookup from here on; a change takes effect
        // at the next start (the window says so).
        var language = Locator.Current.GetRequiredService<IConverterApplicationSettings>().Language;
        var culture = CultureInfo.GetCultureInfo((int)language);
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;

        DispatcherUnhandledException += (_, args) => LogManager.GetCurrentClassLogger().Fatal(args.Exception);

        base.OnStartup(e);
    }
}
