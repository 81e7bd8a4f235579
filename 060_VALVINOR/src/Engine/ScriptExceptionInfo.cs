using System;
using VALVINOR.Logic;
using VALVINOR.Properties;

namespace VALVINOR.Engine
{
    /// <summary>
    /// An exception raised while a script ran, with the step and script where it happened.
    /// </summary>
    public class ScriptExceptionInfo
    {
        public ScriptExceptionInfo(Exception exception, ExecutableStep step = null, string scriptPath = null, string mainScriptPosition = null)
        {
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
            Step = step;
            ScriptPath = scriptPath;
            MainScriptPosition = mainScriptPosition;
        }

        public Exception Exception { get; }

        /// <summary> The step that failed, or null when the error is not tied to a step. </summary>
        public ExecutableStep Step { get; }

        public string ScriptPath { get; }

        /// <summary> Position of the call in the main script when the failing script was called from it. </summary>
        public string MainScriptPosition { get; }

        public override string ToString()
        {
            var position = Step?.GlobalIndex.ToString() ?? string.Empty;
            var inner = Exception.InnerException?.Message ?? string.Empty;
            return Step != null
                ? string.Format(LocalizedStrings.ScriptExceptionInfo_MessageWithStepFormat, ScriptPath, position, MainScriptPosition, Exception.Message, Step.Title, inner, string.Empty)
                : string.Format(LocalizedStrings.ScriptExceptionInfo_MessageWithoutStepFormat, ScriptPath, position, MainScriptPosition, Exception.Message, string.Empty, inner, string.Empty);
        }
    }
}
