// Stands in for SourceGit.Commands: each command runs `git` in a repository folder (Exec: true when git exits with 0).
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace SourceGit.Commands
{
    public abstract class Command
    {
        protected Command(string workingDirectory, params string[] args)
        {
            WorkingDirectory = workingDirectory;
            Args = args;
        }

        public string WorkingDirectory { get; }

        public IReadOnlyList<string> Args { get; }

        public bool Exec() => Run(out _);

        protected bool Run(out string output)
        {
            var info = new ProcessStartInfo("git")
            {
                WorkingDirectory = WorkingDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            foreach (var arg in Args)
                info.ArgumentList.Add(arg);

            using var process = Process.Start(info)!;
            var error = process.StandardError.ReadToEndAsync();
            output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            error.Wait();
            return process.ExitCode == 0;
        }
    }

    /// <summary>The top folder of the repository holding path; null outside any repository.</summary>
    public class GetRepositoryRootPath : Command
    {
        public GetRepositoryRootPath(string path) : base(path, "rev-parse", "--show-toplevel") { }

        public string Result() => Directory.Exists(WorkingDirectory) && Run(out var root) ? Path.GetFullPath(root) : null;
    }

    /// <summary>The repository's .git folder (absolute).</summary>
    public class QueryGitDir : Command
    {
        public QueryGitDir(string root) : base(root, "rev-parse", "--git-dir") { }

        public string Result() => Run(out var dir) ? Path.GetFullPath(Path.Combine(WorkingDirectory, dir)) : null;
    }

    public class Init : Command
    {
        public Init(string path) : base(path, "init") { }
    }

    /// <summary>The commit ids `git log limits` lists; none in a repository without commits.</summary>
    public class Commits : Command
    {
        public Commits(string repo, string limits, bool needFindHead = true) : base(repo, "log", limits, "--format=%H") { }

        public List<string> Result() =>
            Run(out var output) && output.Length > 0 ? new List<string>(output.Split('\n')) : new List<string>();
    }

    public class Add : Command
    {
        public Add(string repo, List<string> changes) : base(repo, ["add", "--", .. changes]) { }
    }

    public class Commit : Command
    {
        public Commit(string repo, string message, bool amend) : base(repo, amend ? ["commit", "--amend", "-m", message] : ["commit", "-m", message]) { }
    }

    /// <summary>Text of a git command's output, for the Launcher's view.</summary>
    public class QueryText : Command
    {
        public QueryText(string repo, params string[] args) : base(repo, args) { }

        public string Result() => Run(out var output) ? output : string.Empty;
    }
}
