using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

using Agent.Core;

namespace Agent.Settings;

public sealed class AgentSettings
{
    private static readonly string OldSettingsName = "user.config";

    /// <summary>
    /// Order of lookup: the per-user JSON file, then the newest old XML config; only when both fail
    /// is the shared file beside the program used, and the result is written as the user file.
    /// </summary>
    public IConnectionSettings ReadSetting()
    {
        var userSetting = ReadUserSettings() ?? ReadOldFormatSettings();

        if (userSetting == null)
        {
            var globalSettings = ReadGlobalSettings();
            userSetting = globalSettings != null ? new UserSettings(globalSettings) : new UserSettings(null);
            SaveUserSettings(userSetting);
        }

        return userSetting;
    }

    /// <summary>
    /// Write failures are swallowed, so the agent keeps running with settings held only in memory.
    /// </summary>
    public static void SaveUserSettings(UserSettings setting)
    {
        var jsonWriterOption = new JsonSerializerOptions() { WriteIndented = true };
        var json = JsonSerializer.Serialize(setting, jsonWriterOption);

        try
        {
            File.WriteAllText(Core.Helpers.AgentPathConstants.AgentUserSettingPath, json);
        }
        catch
        {
            //User cannot write in local folder by default
        }
    }

    private GlobalSettings ReadGlobalSettings()
    {
        GlobalSettings setting = null;
        // The shared file sits next to the running executable, not in the user's folder.
        var settingsPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "agentSetting.json");

        if (File.Exists(settingsPath))
        {
            try
            {
                // A missing or unreadable file yields null and the caller falls back to defaults.
                setting = JsonSerializer.Deserialize<GlobalSettings>(File.ReadAllText(settingsPath));
            }
            catch
            {
            }
        }

        return setting;
    }


    private UserSettings ReadUserSettings()
    {
        UserSettings settings = null;

        var settingsPath = Core.Helpers.AgentPathConstants.AgentUserSettingPath;
        if (File.Exists(settingsPath))
        {
            try
            {
                settings = JsonSerializer.Deserialize<UserSettings>(File.ReadAllText(settingsPath));
            }
            catch
            {
            }
        }

        return settings;
    }

    private UserSettings ReadOldFormatSettings()
    {
        UserSettings userSettings = null;

        if (!Directory.Exists(Core.Helpers.AgentPathConstants.AlsaLiaPath))
            return null;

        // Among all matching files under the folder, the one accessed most recently wins.
        var currentConfigurations = new DirectoryInfo(Core.Helpers.AgentPathConstants.AlsaLiaPath).GetFiles("*.*", SearchOption.AllDirectories)
                .Where(x => x.FullName.EndsWith(OldSettingsName))
                .OrderByDescending(x => x.LastAccessTime)
                .FirstOrDefault();

        if (currentConfigurations == null)
        {
            return null;
        }

        try
        {
            var document = XDocument.Parse(File.ReadAllText(currentConfigurations.FullName));
            userSettings = new UserSettings(null)
            {
                ConnectionUrl = GetFirstDescendantNodeByName(document, "URL")?.Value ?? string.Empty,
                AgentUid = GetFirstDescendantNodeByName(document, "UID")?.Value ?? string.Empty
            };
            // A converted config is saved at once, so the next start reads the JSON file instead.
            SetSettingsFromOldSettings(userSettings, document);
            SaveUserSettings(userSettings);
        }
        catch
        {
        }

        // Null when parsing fails, which sends ReadSetting on to the shared file.
        return userSettings;
    }

    private void SetSettingsFromOldSettings(UserSettings userSettings, XDocument document)
    {
        var autoConnectOldsettings = GetFirstDescendantNodeByName(document, "AutoConnectOnStartup")?.Value;
        if (autoConnectOldsettings != null)
        {
            // A value that is not "True" or "False" throws and the whole old config is discarded.
            userSettings.AutoConnect = Convert.ToBoolean(autoConnectOldsettings);
        }

        var stopRobotOnRDPException = GetFirstDescendantNodeByName(document, "StopRobotOnRDPException")?.Value;
        if (stopRobotOnRDPException != null)
        {
            userSettings.StopRobotOnRDPException = Convert.ToBoolean(stopRobotOnRDPException);
        }

        var legacySessionAuth = GetFirstDescendantNodeByName(document, "LegacySessionAuth")?.Value;
        if (legacySessionAuth != null)
        {
            userSettings.LegacySessionAuth = Convert.ToBoolean(legacySessionAuth);
        }
    }

    private static XElement GetFirstDescendantNodeByName(XDocument document, string name)
    {
        // Matches the first element with any attribute equal to the name, whatever the attribute
        // is called; its text is the value.
        return document.DescendantNodes().OfType<XElement>().FirstOrDefault(x => x.Attributes().Any(d => d.Value == name));
    }
}

public class GlobalSettings : IConnectionSettings
{
    public bool AutoConnectOnStartup { get; set; }

    public bool StopRobotOnRDPException { get; set; }

    public bool LegacySessionAuth { get; set; }

    public string ConnectionUrl { get; set; }

    public string AgentUid { get; set; }

    public bool AutoConnect { get; set; }

    public Agent.Rdp.WFreerdpConnectionOptions Options { get; set; }
    public bool SkipLaunchRDP { get; set; }

    public bool ShowWindow { get; set; } = true;
}
