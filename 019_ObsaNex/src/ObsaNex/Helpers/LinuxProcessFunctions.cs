using System;
using System.Diagnostics;
using System.IO;

namespace ObsaNex.Helpers;

/// <summary>
/// Reads the parent id from /proc/&lt;pid&gt;/stat.
/// </summary>
public sealed class LinuxProcessFunctions : IProcessFunctions
{
    public Process? GetParent(Process process)
    {
        try
        {
            // The fields after the command name, which is in parentheses and may hold spaces:
            // state, then the parent id.
            string stat = File.ReadAllText($"/proc/{process.Id}/stat");
            string[] fields = stat[(stat.LastIndexOf(')') + 2)..].Split(' ');
            int parentId = int.Parse(fields[1]);
            return parentId > 0 ? Process.GetProcessById(parentId) : null;
        }
        catch (Exception e) when (e is IOException or ArgumentException or FormatException or UnauthorizedAccessException)
        {
            return null;
        }
    }
}
