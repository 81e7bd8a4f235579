// Stands in for SourceGit.Models: the preference (ready when the `git` command runs), a repository and the
// watcher that holds the repository the Launcher opens.
using System;
using System.Diagnostics;

namespace SourceGit.Models
{
    public class Preference
    {
        private static readonly Lazy<Preference> _instance = new(() => new Preference());

        public static Preference Instance => _instance.Value;

        public bool IsReady { get; } = GitRuns();

        private static bool GitRuns()
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo("git", "--version") { RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true })!;
                process.WaitForExit();
                return process.ExitCode == 0;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }
    }

    public class Repository
    {
        public string Path { get; set; }

        public string GitDir { get; set; }

        public string Name { get; set; }
    }

    public static class Watcher
    {
        public static Repository Current { get; private set; }

        public static void Open(Repository repository) => Current = repository;
    }
}
