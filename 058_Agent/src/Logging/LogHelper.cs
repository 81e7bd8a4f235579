/*
 * Loads NLog settings from log.config beside the assembly. It fills in default daily file paths
 * for the agent and robot targets when the file leaves them unset, and forces one message layout
 * on both. Only then does it activate the result as the global NLog configuration, so the steps
 * before it shape what every logger writes.
 */
namespace Agent.Logging;

/// <summary>
/// Отвечает за методы для настройки файлов, папок логгера.
/// </summary>
internal static class LogHelper
{
    /// <summary>
    /// Задает параметры логгера агента.
    /// </summary>
    internal static void ConfigurateLog(string loggerName)
    {
        // Reads the config file from the folder of the assembly that holds LogHelper, not from the
        // working directory.
        NLog.Config.XmlLoggingConfiguration config
            = new NLog
            .Config
            .XmlLoggingConfiguration(System
            .IO
            .Path
            .Combine(
                System
                .IO
                .Path
                .GetDirectoryName(typeof(LogHelper).Assembly.Location),
                "log.config"));

        // Адрес к файлам логов 
        var agentLogFile
            = config
            .FindTargetByName<NLog.Targets.FileTarget>("AgentLogFile");

        // Both names must match FileTarget entries in log.config, because the steps below use the
        // results directly.
        var robotLogFile
            = config
            .FindTargetByName<NLog.Targets.FileTarget>("RobotLogFile");

        // A path set in log.config takes priority; ${shortdate} makes the default a new file each
        // day.
        if (agentLogFile.FileName is null)
        {
            agentLogFile.FileName = System.IO.Path.Combine(Agent.Core.Helpers.AgentPathConstants.AgentPath, "Agent Log ${shortdate}.txt");
        }

        if (robotLogFile.FileName is null)
        {
            robotLogFile.FileName = System.IO.Path.Combine(Agent.Core.Helpers.AgentPathConstants.RobotPath, "Robot Log ${shortdate}.txt");
        }

        // Задаем сообщение для лога
        agentLogFile.Layout = "${longdate} ${level} ${message}  ${exception}";
        // Replaces any layout given in log.config for both files.
        robotLogFile.Layout = "${longdate} ${level} ${message}  ${exception}";

        // Активируем и запускаем логгер
        NLog.LogManager.Configuration = config;
    }
}
