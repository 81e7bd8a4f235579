/*
 * Loads NLog settings from RunnerLog.config, fills in default dated file paths under the local
 * application data folder for the runner and robot file targets, forces the same layout on both,
 * and installs the result as the active NLog configuration.
 */
using NLog.Config;
using NLog;
using NLog.Targets;

namespace Runner.Logging
{

    public class RunnerLogHelper
    {
        private static readonly string _runnerLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Runner", "Logs");
        private static readonly string _robotLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "EVVIVIO Robot");
        private static readonly string _logRunnerFileName = "Runner Log ${shortdate}.txt";
        private static readonly string _logRobotFileName = "Robot Log ${shortdate}.txt";

        public static void ConfigurateRunnerLogger()
        {
            // The config file is looked up next to the assembly rather than in the working
            // directory, so it has to sit beside the DLL.
            var config = new XmlLoggingConfiguration(Path.Combine(Path.GetDirectoryName(typeof(RunnerLogHelper).Assembly.Location), "RunnerLog.config"));

            // The config file must define file targets with exactly these names; FindTargetByName
            // yields null for a missing one and the property assignments below then throw.
            var robotTarget = config.FindTargetByName<FileTarget>("RobotLogFile");

            var runnerTarget = config.FindTargetByName<FileTarget>("RunnerLogFile");

            // ??= keeps a FileName already given in the config file and only applies the default
            // when none is set, while Layout is always overwritten; ${shortdate} starts a new file
            // each day.
            runnerTarget.FileName ??= Path.Combine(_runnerLogPath, _logRunnerFileName);
            runnerTarget.Layout = "${longdate} ${level} ${message}  ${exception}";

            robotTarget.FileName ??= Path.Combine(_robotLogPath, _logRobotFileName);
            robotTarget.Layout = "${longdate} ${level} ${message}  ${exception}";

            // Assigning the configuration activates these targets and reconfigures loggers that
            // were obtained earlier.
            LogManager.Configuration = config;

        }
    }
}
