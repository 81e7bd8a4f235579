namespace Agent.Core.Helpers;

/// <summary>
/// Where the agent keeps its settings and logs: under local application data, beside the "tmp"
/// folder 038's DataProvider extracts robots into.
/// </summary>
public static class AgentPathConstants
{
    private static readonly string LocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

    /// <summary>The agent's folder; its log files are written here.</summary>
    public static readonly string AgentPath = Path.Combine(LocalAppData, "EVVIVIO", "EVVIVIO Agent");

    /// <summary>The robots' log files.</summary>
    public static readonly string RobotPath = Path.Combine(AgentPath, "Robot");

    /// <summary>The per-user JSON settings (AgentSettings).</summary>
    public static readonly string AgentUserSettingPath = Path.Combine(AgentPath, "userSettings.json");

    /// <summary>The folder of the old program's user.config files, read once when no JSON settings exist.</summary>
    public static readonly string AlsaLiaPath = Path.Combine(LocalAppData, "AlsaLia");

    static AgentPathConstants()
    {
        // The settings file is written straight into this folder.
        Directory.CreateDirectory(AgentPath);
    }
}
