using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using QLicense;
using VALVINOR.Core;
using VALVINOR.Loggers;
using VALVINOR.Logic;
using VALVINOR.Properties;

namespace VALVINOR.Engine
{
    /// <summary>
    /// Runs a script: declares its parameters and variables, executes its steps with the control
    /// actions of their activities, and reports the log, the errors and the finish.
    /// </summary>
    public partial class ExecutionManager : PropertyChangedCatcher
    {
        private readonly EngineLogger _logger = new EngineLogger(LogManager.GetLogger("RobotLogger"));
        private readonly PauseTokenSource _pauseSource = new PauseTokenSource();
        private CancellationTokenSource _cancellation;
        private string _competitiveLicense;
        private Script _script;
        private AbstractStep _currentStep;
        private ScriptExceptionInfo _scriptException;
        private bool _isExecuting;

        public ExecutionManager()
        {
            _logger.OnLog += (_, e) => OnLog?.Invoke(this, e);
        }

        /// <summary> An error outside the steps (licence, reading a script, declaring variables). </summary>
        public event Action<ScriptExceptionInfo> OnRuntimeException;

        /// <summary> An error of a step that no TryCatch or TryFix handled; the run ends. </summary>
        public event Action<ScriptExceptionInfo> OnScriptException;

        /// <summary> Raised once at the end of every start, after an error or a stop too. </summary>
        public event Action<ExecutionManager> OnFinish;

        public event EventHandler<LogEventInfo> OnLog;

        /// <summary> Variables of the main script of the last run. </summary>
        public Context Context { get; private set; } = new Context();

        /// <summary> Folder that relative script paths (ExecuteScript) are resolved against. </summary>
        public string Directory { get; set; }

        public bool HaveLocalLicense => Validate.ValidateLicenseByPath().Status == LicenseStatus.VALID;

        public Script Script { get => _script; private set => SetProperty(ref _script, value); }

        public AbstractStep CurrentStep { get => _currentStep; internal set => SetProperty(ref _currentStep, value); }

        public ScriptExceptionInfo ScriptException { get => _scriptException; private set => SetProperty(ref _scriptException, value); }

        public bool IsExecuting { get => _isExecuting; private set => SetProperty(ref _isExecuting, value); }

        public bool IsPausing => _pauseSource.IsPaused;

        public bool IsScriptExceptionAndPause => ScriptException != null && IsPausing;

        internal EngineLogger Logger => _logger;

        internal PauseToken PauseToken => _pauseSource.Token;

        internal bool IsDetailLog { get; private set; }

        public void SetCompetitiveLicense(string licString) => _competitiveLicense = licString;

        /// <summary> A debug run pauses before a step with a breakpoint, and before every step while StepByStep. </summary>
        public bool IsDebug { get; set; }

        public bool StepByStep { get; set; }

        internal void BreakIfNeeded(AbstractStep step)
        {
            if (IsDebug && (StepByStep || step.HaveBreakPoint))
            {
                CurrentStep = step;
                Pause();
            }
        }

        /// <summary>
        /// Runs <paramref name="script"/> to its end. Values in <paramref name="arguments"/> replace
        /// those of the script parameters with the same names; a <paramref name="startStep"/> makes
        /// the run begin at that step. Errors are reported through the events, not thrown.
        /// </summary>
        public async Task StartAsync(Script script, IDictionary<string, object> arguments = null, AbstractStep startStep = null, bool isDetailLog = false)
        {
            ArgumentNullException.ThrowIfNull(script);
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            IsDetailLog = isDetailLog;
            Script = script;
            ScriptException = null;
            var runner = new ScriptRunner(this, script, token);
            Context = runner.Context;
            IsExecuting = true;
            try
            {
                // A competitive licence handed over by the Runner or the Agent must validate.
                // Without one the run goes on; the local licence state is what HaveLocalLicense reports.
                if (!string.IsNullOrEmpty(_competitiveLicense)
                    && Validate.ValidateLicense(_competitiveLicense).Status != LicenseStatus.VALID)
                {
                    throw new UnauthorizedAccessException(LocalizedStrings.InvalidLicenseException);
                }

                await Task.Run(() => runner.Run(arguments, startStep), token).ConfigureAwait(false);
            }
            catch (StepFailedException ex)
            {
                ScriptException = ex.Info;
                OnScriptException?.Invoke(ex.Info);
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Stopped: the run just ends.
            }
            catch (Exception ex)
            {
                OnRuntimeException?.Invoke(new ScriptExceptionInfo(ex, null, script.Path));
            }
            finally
            {
                IsExecuting = false;
                CurrentStep = null;
            }

            OnFinish?.Invoke(this);
        }

        /// <summary> Cancels the run; it ends at the next step or at the current step's cancel check. </summary>
        public void Stop()
        {
            _cancellation?.Cancel();
            Resume();
        }

        public void Pause()
        {
            _pauseSource.Pause();
            RaisePropertyChanged(nameof(IsPausing));
        }

        public void Resume()
        {
            _pauseSource.Resume();
            RaisePropertyChanged(nameof(IsPausing));
        }
    }

    /// <summary> Carries the error of a step up to its handler (TryCatch, TryFix or the manager). </summary>
    internal sealed class StepFailedException : Exception
    {
        public StepFailedException(ScriptExceptionInfo info, ExecutableStep localStep) : base(info.Exception.Message, info.Exception)
        {
            Info = info;
            LocalStep = localStep;
        }

        public ScriptExceptionInfo Info { get; }

        /// <summary> The failed step of the script being run (the ExecuteScript step for an error inside a called script). </summary>
        public ExecutableStep LocalStep { get; }
    }
}
