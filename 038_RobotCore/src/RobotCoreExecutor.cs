/*
 * Runs a robot script through one reused execution manager. A start first resolves the entry
 * script: it may be the given path itself, a file found in an extracted archive, or the entry
 * point joined to the project folder. It then loads dependencies and extended activities, reads
 * the script, applies JSON parameters, subscribes to the manager's events and runs it. The finish
 * and exception events relay output and detach the handlers again, as does StopAsync. The busy
 * flag is shared by all of these paths.
 */
namespace Robot.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Runtime.Loader;
    using System.Threading.Tasks;
    using CodeContractor.FeatureManagement;
    using NLog;
    using VALVINOR.Core;
    using EVVIVIO.FeatureFlags;
    using VALVINOR.Logic.Savers;
    using Robot.Core.EventArgs;
    using Robot.Core.Impl.SerializationTypes;
    using Robot.Core.SerializationTypes;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using ObsaNex.Assemblies;
    using ObsaNex.Nuget;
    using VALVINOR.Engine;
    using Splat;
    using VALVINOR.Extensions;
    using VALVINOR.Logic;

    public class RobotCoreExecutor : RobotBase, IRobotExtendAgentX
    {
        /// <summary>
        /// Runs once, before the first instance or static member is used, so platform setup
        /// precedes every start.
        /// </summary>
        static RobotCoreExecutor()
        {
            PreparePlatformCore();
        }

        /// <summary>
        /// Holds null until SetCompetitiveLicense is called; it is handed to the manager on each
        /// start.
        /// </summary>
        private string _competitiveLicense;
        private ExecutionManager _exManager = new ExecutionManager();
        private bool _isBusy;

        public override bool IsBusy => _isBusy;

        public override bool HaveLocalLicense => _exManager?.HaveLocalLicense ?? false;

        public override Version MasterVersion { get; set; }

        public override RobotStartedBy RobotStartedBy { get; set; }

        /// <summary>
        /// Forwards the option values, with a fixed false in fifth place, to the six-argument
        /// StartAsync overload.
        /// </summary>
        public async Task StartAsync(StartRobotOptions startRobotOptions)
        {
            var pathToScript = startRobotOptions.PathToScript;
            var parameters = startRobotOptions.Parameters;
            var isDetailLog = startRobotOptions.IsDetailLog;
            var scriptName = startRobotOptions.ScriptName;
            var robotStartedBy = startRobotOptions.RobotStartedBy;

            await StartAsync(pathToScript, scriptName, parameters, isDetailLog, false, robotStartedBy);
        }

        protected override async Task StartCoreAsync(
            string pathToFile,
            string entryPoint,
            string parameters,
            bool isDetailLog = true,
            bool compressedFile = true,
            RobotStartedBy robotStartedBy = RobotStartedBy.Agent)
        {
            var entryFilePath = string.Empty;

            // The flag is set before any preparation, so every exit below has to clear it again.
            _isBusy = true;

            // A path that already contains the entry point name is taken as the script file
            // itself. In every branch entryFilePath ends up holding the script file path, as
            // FileInfo below expects.
            if (pathToFile.Contains(entryPoint))
            {
                entryFilePath = pathToFile;
            }
            else
            {
                try
                {
                    if (compressedFile)
                    {
                        DataProvider.PrepareCompressedData(
                            DataProvider.GetCompressedData(pathToFile, robotStartedBy),
                            entryPoint,
                            robotStartedBy,
                            out entryFilePath);
                    }
                    else
                    {
                        entryFilePath = DataProvider.GetEntryFilePath(pathToFile, entryPoint);
                    }
                }
                catch (Exception ex)
                {
                    // The finally block further down does not cover this preparation, so the flag
                    // is cleared here before rethrowing.
                    _isBusy = false;
                    throw ex;
                }
            }

            try
            {
                // Dependencies are fetched only when an ILocalDependencyService is registered with
                // the locator, and they are fetched before the extended activities are collected.
                if (Locator.Current.GetService<ILocalDependencyService>() is { } dependencyService)
                {
                    await dependencyService.DownloadAndInitializationFromProjectAsync(entryFilePath);
                }

                // These activities stay registered only for this run; the finally block removes
                // them.
                VALVINOR.Core.ActivityManager.AddExtendedActivites(VALVINOR.Core.ExtendedActivitiesPathManager.GetAllExtendedActivitiesForPath(entryFilePath));

                if (RpaFeatureManager.Default.IsEnabled(Features.UseAssemblyContext))
                {
                    VALVINOR.Core.ActivityManager.Reload(true);
                }

                var fileInfo = new FileInfo(entryFilePath);

                Exception exception = null;
                // ReadScript signals failure by returning null and filling exception.
                var script = new FileSaver(fileInfo.FullName).ReadScript(out exception);
                if (script == null)
                {
                    _isBusy = false;
                    throw new Exception($"Robot can't read script file: {exception.Message}");
                }
                // Null, empty or whitespace parameters leave the script's parameter values as they
                // are.
                if (!string.IsNullOrWhiteSpace(parameters))
                {
                    FillScriptParams(script, parameters);
                }

                // Handlers are added on every start, and Unsubscribe removes them after a finish,
                // an exception or a stop, so repeated runs on the same manager do not stack
                // duplicate handlers.
                _exManager.Directory = fileInfo.DirectoryName;
                _exManager.OnRuntimeException += ExManager_OnRuntimeException;
                _exManager.OnScriptException += ExManager_OnScriptException;
                _exManager.OnFinish += ExManager_OnFinish;
                _exManager.OnLog += ExManager_OnLog;

                _exManager.SetCompetitiveLicense(_competitiveLicense);
                // The run goes to the thread pool. The start event fires right after scheduling, not
                // when the script actually begins; the run's cancellation exists by then, so a stop
                // that comes at once still cancels it.
                var exTask = _exManager.StartAsync(script, null, null, isDetailLog: isDetailLog);
                OnStartEvent(null);
                await exTask.ConfigureAwait(false);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs whether the preparation or the script completes or throws, so the next start
                // gets a clear busy flag and a fresh activity set.
                _isBusy = false;
                VALVINOR.Core.ActivityManager.RemoveAllExtendedActivity();
            }
        }

        /// <summary>
        /// Unsubscribing before Stop means a finish raised by the stopping run no longer reaches
        /// ExManager_OnFinish, so no finish event follows the optional stop event.
        /// </summary>
        public override async Task StopAsync(bool withEvent = true)
        {
            Unsubscribe();
            _exManager.Stop();
            _isBusy = false;
            if (withEvent)
            {
                OnStopEvent(null);
            }
        }

        /// <summary>
        /// The stored value takes effect at the next start.
        /// </summary>
        public override void SetCompetitiveLicense(string licString) => _competitiveLicense = licString;

        public override void SetMasterVersion(Version version)
        {
        }

        /// <summary>
        /// Non-empty context values are logged once as JSON behind the "------End_params" prefix.
        /// The handlers are then detached before the finish event is raised.
        /// </summary>
        private void ExManager_OnFinish(ExecutionManager manager)
        {
            if (manager.Context.Count > 0)
            {
                var jsonParameters = CreateSentParameters(manager.Context);
                LogOutputData($"------End_params {jsonParameters}");
            }

            Unsubscribe();
            OnFinishEvent(null);
        }

        /// <summary>
        /// The header, the message with its info, and the stack trace are logged in that order, and
        /// the handlers are detached; after this, a later finish from the manager no longer raises
        /// OnFinishEvent here.
        /// </summary>
        private void ExManager_OnScriptException(ScriptExceptionInfo exceptionInfo)
        {
            var exception = exceptionInfo.Exception;

            LogOutputData($"Script exception:");
            LogErrorData($"{exception.Message}: {exceptionInfo}");
            LogOutputData(exception.StackTrace);
            Unsubscribe();
        }

        /// <summary>
        /// This follows the same steps as the script exception handler, under a "Runtime
        /// exception:" header.
        /// </summary>
        private void ExManager_OnRuntimeException(ScriptExceptionInfo exceptionInfo)
        {
            var exception = exceptionInfo.Exception;

            LogOutputData($"Runtime exception:");
            LogErrorData($"{exception.Message}: {exceptionInfo}");
            LogOutputData(exception.StackTrace);
            Unsubscribe();
        }

        /// <summary>
        /// Each NLog event is copied into a LogRobotEventArgs carrying its time stamp, level name
        /// and formatted message.
        /// </summary>
        private void ExManager_OnLog(object sender, LogEventInfo e)
        {
            var newLogEvent = new LogRobotEventArgs
            {
                DateTime = e.TimeStamp,
                Level = e.Level.Name,
                Message = e.FormattedMessage,
            };

            OnConnectionLogEvent(newLogEvent);
        }

        private static string CreateSentParameters(Context managerContext)
        {
            var parameters = new FinishedScriptParameters();

            // A null value becomes "null" and a null type becomes "object". Example: an entry
            // named count holding 5 gives Name "count", Value "5", and its type's text as
            // DataType.
            parameters.ScriptParameters = managerContext.Select(s => new ComplexTaskParameters { Name = s?.Name, Value = s?.Value?.ToString() ?? "null", DataType = s?.Type?.ToString() ?? "object" }).ToList();

            return JsonConvert.SerializeObject(parameters);
        }

        private static void PreparePlatformCore()
        {
            // Reading PackUriHelper.UriSchemePack runs that type's static setup, which registers
            // the "pack" URI scheme; the result of Equals is discarded.
            if (!UriParser.IsKnownScheme("pack"))
            {
                PackUriHelper.UriSchemePack.Equals("pack");
            }

            VALVINOR.Core.ActivityManager.Reload();
            AssemblyLoadContext.Default.AllowResolvingFromAssemblyDirectory(typeof(RobotCoreExecutor).Assembly);
        }

        private void FillScriptParams(Script script, string parameters)
        {
            // The parameters must be a JSON object, or Parse throws. Each top-level value has its
            // property name as Path. Example: in {"count":"5"} the value has Path "count", which
            // matches a script parameter named count.
            var jsonParams = JObject.Parse(parameters).Children().Values();
            if (jsonParams.Count() == 0)
            {
                return;
            }

            var scriptParams = script.Params;
            for (int i = 0; i < scriptParams.Count; i++)
            {
                // Script parameters with no matching JSON key keep their current value.
                var paramValue = jsonParams.FirstOrDefault(jItem => jItem.Path == scriptParams[i].Name);

                if (paramValue is null)
                {
                    continue;
                }

                if (scriptParams[i].Type == typeof(List<object>))
                {
                    // List types take the array's elements. Example: ["a","b"] gives a
                    // List<string> of a and b.
                    scriptParams[i].Value = paramValue.Values().AsEnumerable().Select(c => (object)c).ToList();
                }
                else if (scriptParams[i].Type == typeof(List<int>))
                {
                    scriptParams[i].Value = paramValue.Values().AsEnumerable().Select(c => int.Parse(c.ToString())).ToList();
                }
                else if (scriptParams[i].Type == typeof(List<string>))
                {
                    scriptParams[i].Value = paramValue.Values().AsEnumerable().Select(c => c.ToString()).ToList();
                }
                else if (scriptParams[i].Type == typeof(int))
                {
                    // Scalars are parsed from the token's text. Example: JSON true prints as
                    // "True", which bool.Parse accepts. A parse failure throws and propagates out
                    // of StartCoreAsync.
                    scriptParams[i].Value = int.Parse(paramValue.ToString());
                }
                else if (scriptParams[i].Type == typeof(string))
                {
                    scriptParams[i].Value = paramValue.ToString();
                }
                else if (scriptParams[i].Type == typeof(bool))
                {
                    scriptParams[i].Value = bool.Parse(paramValue.ToString());
                }
                else if (scriptParams[i].Type == typeof(double))
                {
                    scriptParams[i].Value = double.Parse(paramValue.ToString());
                }
                else if (scriptParams[i].Type == typeof(FilePath))
                {
                    scriptParams[i].Value = new FilePath(paramValue.ToString());
                }
                else if (scriptParams[i].Type == typeof(DirectoryPath))
                {
                    scriptParams[i].Value = new DirectoryPath { Path = paramValue.ToString() };
                }
                else if (scriptParams[i].Type == typeof(DateTime))
                {
                    scriptParams[i].Value = paramValue.ToObject<DateTime>();
                }
                else
                {
                    // Any other parameter type receives the token's text.
                    scriptParams[i].Value = paramValue.ToString();
                }
            }
        }

        /// <summary>
        /// Called by the finish handler, by both exception handlers and by StopAsync.
        /// </summary>
        private void Unsubscribe()
        {
            _exManager.OnRuntimeException -= ExManager_OnRuntimeException;
            _exManager.OnScriptException -= ExManager_OnScriptException;
            _exManager.OnFinish -= ExManager_OnFinish;
            _exManager.OnLog -= ExManager_OnLog;
        }
    }
}
