using System.IO.Abstractions;
using Robot.Core;
using Robot.Core.Impl.SerializationTypes;
using Robot.Core.SerializationTypes;
using Splat;
using VALVINOR.Core.ScriptEnvironment;
using VALVINOR.Engine;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

namespace WebActivities.Tests;

/// <summary>
/// Saves a script as a project and runs it through RobotCoreExecutor the way the Runner starts a
/// task (with the services the Runner registers); collects the log and the errors.
/// </summary>
internal sealed class Robot
{
    static Robot()
    {
        // The robot unpacks projects under LocalApplicationData; the host registers the file system
        // and the run mode the search activities read.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("robot-appdata").FullName);
        Locator.CurrentMutable.RegisterConstant<IFileSystem>(new FileSystem());
        Locator.CurrentMutable.RegisterConstant<IRunModeGetter>(new RunModeGetter());
    }

    public List<string> Errors { get; } = new();

    /// <summary>Texts written by the script's WriteLog steps.</summary>
    public List<string> Log { get; } = new();

    public List<string> Output { get; } = new();

    public static async Task<Robot> RunAsync(Script script)
    {
        var robot = new Robot();
        var executor = new RobotCoreExecutor();
        executor.ConnectionLog += (_, e) => robot.Log.Add(e.Message);
        executor.OutputDataReceived += (_, line) => robot.Output.Add(line);
        executor.ErrorDataReceived += (_, line) => robot.Errors.Add(line);

        var dir = Directory.CreateTempSubdirectory("robot-run").FullName;
        var projectPath = Path.Combine(dir, "project.pixproj");
        var project = new RobotizationProject(projectPath);
        script.Path = Path.Combine(dir, "Main.evvivio");
        script.Save();
        project.AddFile(script.Path);
        project.SetMainScript(script.Path);
        new FileSaver(projectPath).Save(project);

        var entryPoint = EntryPointExtractor.ExtractEntryPoint(projectPath, false, RobotStartedBy.Runner);
        await executor.StartAsync(projectPath, entryPoint, null, false, false, RobotStartedBy.Runner);
        Directory.Delete(dir, true);
        return robot;
    }

    /// <summary>The run's errors and output, for assertion messages.</summary>
    public override string ToString() => string.Join("\n", Errors.Concat(Output));

    /// <summary>A plain run (not debugging), as the Runner reports it.</summary>
    private sealed class RunModeGetter : IRunModeGetter
    {
        public bool IsRun => true;

        public RunMode RunMode => RunMode.Execute;
    }
}
