using System.Diagnostics;
using System.Threading;
using VALVINOR.Engine.Profiling;
using VALVINOR.Logic;

namespace VALVINOR.Engine
{
    /// <summary>
    /// Pausing at a failed step (Studio's retry / ignore) and profiling the steps of a run.
    /// </summary>
    public partial class ExecutionManager
    {
        private bool? _retryFailedStep;

        /// <summary> A step error no handling mode takes pauses the run (ScriptException set) until RetryStep, IgnoreStep or Stop. </summary>
        public bool PauseOnStepError { get; set; }

        /// <summary> Counts the calls and time of each step while it is running. </summary>
        public Profiler Profiler { get; } = new Profiler();

        /// <summary> While paused at a failed step: executes it again. </summary>
        public void RetryStep() => ResumeAfterError(true);

        /// <summary> While paused at a failed step: goes on with the next step. </summary>
        public void IgnoreStep() => ResumeAfterError(false);

        private void ResumeAfterError(bool retry)
        {
            if (!IsScriptExceptionAndPause)
            {
                return;
            }

            _retryFailedStep = retry;
            Resume();
        }

        /// <summary> True to retry, false to ignore; null (not paused at, or resumed otherwise): the error goes up as before. </summary>
        internal bool? WaitOnStepError(ScriptExceptionInfo info, CancellationToken token)
        {
            if (!PauseOnStepError)
            {
                return null;
            }

            _retryFailedStep = null;
            CurrentStep = info.Step;
            ScriptException = info;
            Pause();
            PauseToken.WaitWhilePausedAsync().Wait(token);
            token.ThrowIfCancellationRequested();
            ScriptException = null;
            return _retryFailedStep;
        }

        internal void ProfileStep(AbstractStep step, long startTimestamp)
        {
            if (Profiler.IsRunning)
            {
                Profiler.ProfileStep(Script?.Name, Script?.Path, step.Id, step.Title, (long)Stopwatch.GetElapsedTime(startTimestamp).TotalMilliseconds);
            }
        }
    }
}
