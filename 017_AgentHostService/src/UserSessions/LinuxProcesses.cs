using System.Runtime.Versioning;

namespace AgentHostService.UserSessions;

/// <summary>What /proc and /etc/passwd tell about processes and their owners.</summary>
[SupportedOSPlatform("linux")]
internal static class LinuxProcesses
{
    /// <summary>Running processes with the name of their owner (real uid).</summary>
    internal static IEnumerable<(int Pid, string User)> All()
    {
        var users = File.ReadLines("/etc/passwd")
            .Select(l => l.Split(':'))
            .Where(f => f.Length > 2)
            .GroupBy(f => f[2])
            .ToDictionary(g => g.Key, g => g.First()[0]);

        foreach (var dir in Directory.EnumerateDirectories("/proc"))
        {
            if (!int.TryParse(Path.GetFileName(dir), out var pid))
            {
                continue;
            }

            string? uid = null;
            try
            {
                uid = File.ReadLines(Path.Combine(dir, "status"))
                    .FirstOrDefault(l => l.StartsWith("Uid:"))?
                    .Split('\t', StringSplitOptions.RemoveEmptyEntries)[1];
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                // The process has ended meanwhile.
            }

            if (uid is not null && users.TryGetValue(uid, out var user))
            {
                yield return (pid, user);
            }
        }
    }

    /// <summary>The arguments the process was started with (empty when unreadable).</summary>
    internal static string[] CommandLine(int pid) => ReadNulSeparated($"/proc/{pid}/cmdline");

    /// <summary>The process's environment (empty when unreadable).</summary>
    internal static Dictionary<string, string> Environment(int pid)
        => ReadNulSeparated($"/proc/{pid}/environ")
            .Select(v => v.Split('=', 2))
            .Where(kv => kv.Length == 2)
            .GroupBy(kv => kv[0])
            .ToDictionary(g => g.Key, g => g.First()[1]);

    private static string[] ReadNulSeparated(string path)
    {
        try
        {
            return File.ReadAllText(path).Split('\0', StringSplitOptions.RemoveEmptyEntries);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return Array.Empty<string>();
        }
    }
}
