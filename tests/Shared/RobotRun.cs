using System.IO.Abstractions;
using Newtonsoft.Json;
using Robot.Core;
using Robot.Core.Impl.SerializationTypes;
using Robot.Core.SerializationTypes;
using Splat;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

namespace Tests.Shared;

/// <summary>
/// Saves a script as a project and runs it through RobotCoreExecutor the way the Runner starts a
/// task; collects the log, the errors and the script's variables at the end.
/// </summary>
public sealed class RobotRun
{
    static RobotRun()
    {
        // The robot unpacks projects under LocalApplicationData; the host registers the file system.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("robot-appdata").FullName);
        Locator.CurrentMutable.RegisterConstant<IFileSystem>(new FileSystem());
    }

    public List<string> Errors { get; } = new();

    /// <summary>Texts written by the script's WriteLog steps.</summary>
    public List<string> Log { get; } = new();

    public List<string> Output { get; } = new();

    public Dictionary<string, string?> Variables { get; private set; } = new();

    public static async Task<RobotRun> RunAsync(Script script)
    {
        var robot = new RobotRun();
        var executor = new RobotCoreExecutor();
        executor.ConnectionLog += (_, e) => robot.Log.Add(e.Message);
        executor.OutputDataReceived += (_, line) => robot.Output.Add(line);
        executor.ErrorDataReceived += (_, line) => robot.Errors.Add(line);

        var projectPath = RobotProject.Save(script, Directory.CreateTempSubdirectory("robot-run").FullName);

        var entryPoint = EntryPointExtractor.ExtractEntryPoint(projectPath, false, RobotStartedBy.Runner);
        await executor.StartAsync(projectPath, entryPoint, null, false, false, RobotStartedBy.Runner);

        var end = robot.Output.FirstOrDefault(line => line.StartsWith("------End_params "));
        if (end != null)
        {
            robot.Variables = JsonConvert.DeserializeObject<FinishedScriptParameters>(end["------End_params ".Length..])!
                .ScriptParameters.ToDictionary(p => p.Name, p => p.Value);
        }
        return robot;
    }

    /// <summary>The run's errors and output, for assertion messages.</summary>
    public override string ToString() => string.Join("\n", Errors.Concat(Output));
}

/// <summary>A script saved as a project, as a robot's project folder holds it (without RobotRun's set-up).</summary>
public static class RobotProject
{
    /// <summary>Saves the script as Main.evvivio, the main script of a new project in the folder; gives the project file.</summary>
    public static string Save(Script script, string dir, string name = "project")
    {
        var projectPath = Path.Combine(dir, name + ".pixproj");
        var project = new RobotizationProject(projectPath);
        script.Path = Path.Combine(dir, "Main.evvivio");
        script.Save();
        project.AddFile(script.Path);
        project.SetMainScript(script.Path);
        new FileSaver(projectPath).Save(project);
        return projectPath;
    }
}
