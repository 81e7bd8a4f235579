/*
 * Entry point of the agent. It loads the stored connection settings, parses the command line into
 * a run or connect verb, starts the WPF App with the matching settings, and returns its exit code.
 * Parse errors and help or version requests are either logged or shown in a message box, depending
 * on a feature flag, and yield -1. ReadHostSettings supplies the connect verb's options from the
 * first appsettings.json found under the executable's directory.
 */
namespace Agent;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

using global::CommandLine;

using CodeContractor.FeatureManagement;

using Agent.CommandLine;
using Agent.Logging;
using Agent.Rdp;
using Agent.Settings;

using Newtonsoft.Json.Linq;
using EVVIVIO.FeatureFlags;
using EVVIVIO.FeatureFlags.Extensions;

internal static class Program
{
    internal const string MessageBoxTitle = "EVVIVIO Agent";

    [STAThread]
    private static int Main(string[] args)
    {
        // Help and error text from the parser is captured here instead of going to the console, so
        // it can be shown or logged on failure.
        var helpTextBuilder = new StringBuilder();
        var helpTextWriter = new StringWriter(helpTextBuilder);
        AgentSettings settings = new AgentSettings();
        IConnectionSettings connectionSettings = settings.ReadSetting();

        var parserResult = new Parser(config =>
        {
            config.HelpWriter = helpTextWriter;
        })
        .ParseArguments<RunOptions, ConnectOptions>(args)
        .WithParsed<ConnectOptions>(options =>
        {
            // Runs before MapResult, so a ConnectOptions instance already has the stored settings
            // applied when Connect uses it.
            options.SetInnerSettings(connectionSettings);
        });
        var exitCode = parserResult
                       .MapResult(
                           (RunOptions options) => Run(options, connectionSettings),
                           (ConnectOptions options) => Connect(options),
                           errors => RpaFeatureManager.Default.IsEnabled(Features.RpaUiAgentLoggingInformationNotifications) ? WriteLog(errors, helpTextBuilder.ToString()) : ShowMessageBox(errors, helpTextBuilder.ToString()));

        return exitCode;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
    private static int Run(RunOptions options, IConnectionSettings connectionSettings)
    {
        // The run verb starts the app with the settings that Main read from storage.
        return StartupApp(connectionSettings);
    }

    private static int Connect(ConnectOptions options)
    {
        // Outside legacy session authentication, the connection options come from
        // appsettings.json; a null result leaves the App constructor to substitute defaults.
        if (options.LegacySessionAuth is false)
        {
            options.Options = ReadHostSettings.ReadSettings();
        }

        return StartupApp(options);
    }

    private static int StartupApp(IConnectionSettings settings)
    {
        var app = new App(settings);
        app?.InitializeComponent();
        // Run blocks until the application shuts down and returns the code passed to Shutdown, for
        // example 1 from a duplicate instance.
        var exitCode = app?.Run();

        if (exitCode is null)
        {
            return -1;
        }

        return exitCode.Value;
    }

    private static int ShowMessageBox(
           IEnumerable<Error> errors,
           string messageText)
    {
        MessageBoxImage icon;

        // A single help or version request counts as information rather than an error, but it
        // still returns -1.
        if (errors.Count() == 1 &&
            errors.First() is { Tag: ErrorType.HelpRequestedError or ErrorType.HelpVerbRequestedError or ErrorType.VersionRequestedError })
        {
            icon = MessageBoxImage.Information;
        }
        else
        {
            icon = MessageBoxImage.Error;
        }

        MessageBox.Show(messageText, MessageBoxTitle, MessageBoxButton.OK, icon);

        return -1;
    }

    private static int WriteLog(
           IEnumerable<Error> errors,
           string messageText)
    {
        if (errors.Count() == 1 &&
            errors.First() is { Tag: ErrorType.HelpRequestedError or ErrorType.HelpVerbRequestedError or ErrorType.VersionRequestedError })
        {
            AgentLogger.Info(messageText);
        }
        else
        {
            AgentLogger.Error(messageText);
        }

        return -1;
    }
}

public static class ReadHostSettings
{
    /// <summary>
    /// Returns null when no settings file is found, when the file cannot be read or is empty, or
    /// when it has no WFreerdpConnectionOptions section.
    /// </summary>
    public static WFreerdpConnectionOptions? ReadSettings()
    {

        string? pathToSettingsFile = SearchFileSettings();
        if (string.IsNullOrEmpty(pathToSettingsFile))
        {
            return null;
        }


        return ParseJson(pathToSettingsFile);
    }

    /// <summary>
    /// Read file
    /// </summary>
    /// <param name="pathToFile"></param>
    /// <returns></returns>
    private static string ReadFile(string pathToFile)
    {
        try
        {
            // Any read failure becomes an empty string, which ParseJson treats as no settings.
            return File.ReadAllText(pathToFile);
        }
        catch { return string.Empty; }
    }

    /// <summary>
    /// Parse .json from file to WFreerdpConnectionOptions
    /// </summary>
    /// <param name="pathToFile"></param>
    /// <returns></returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
    private static WFreerdpConnectionOptions? ParseJson(string pathToFile)
    {
        string jsonString = ReadFile(pathToFile);
        if (string.IsNullOrEmpty(jsonString))
        {
            return null;
        }

        // JObject.Parse throws on text that is not a JSON object, and that exception reaches the
        // caller.
        JObject? content = JObject.Parse(jsonString);
        if (content is null || !content.ContainsKey(nameof(WFreerdpConnectionOptions)))
        {
            return null;
        }

        // The section is matched by the type's name, so the file needs a top-level property called
        // WFreerdpConnectionOptions.
        return content[nameof(WFreerdpConnectionOptions)]?.ToObject<WFreerdpConnectionOptions?>();
    }

    /// <summary>
    /// Search appsettings.json in the current and subdirectories and return A.exe\...\win7-x64\appsettings.json
    /// </summary>
    /// <returns></returns>
    private static string? SearchFileSettings()
    {
        // Searches the executable's directory and all its subdirectories; the always-true
        // predicate takes the first path returned, or null when there is no match.
        return Array.Find(Directory.GetFiles(Path.GetDirectoryName(GetThisExecutablePath()), "appsettings.json", SearchOption.AllDirectories), path => true);
    }

    private static string GetThisExecutablePath()
    {
        using Process objProcess = Process.GetCurrentProcess();
        // The process handle is disposed on return; only the main module's file name is kept.
        return objProcess.MainModule.FileName;
    }
}
