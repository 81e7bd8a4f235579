using System;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Branch of a TryCatch run when the Try branch failed; it hands the caught exception (its
    /// BranchData) to the script.
    /// </summary>
    [CanHasChilds]
    [NotForUser]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_Catch_Exception))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_Catch_Representation))]
    public class Catch : Activity
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Catch_Exception))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Catch_Exception_Description))]
        [IsOut]
        public Exception Exception { get; set; }

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Catch_Message_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Catch_Message_Description))]
        [IsOut]
        public string Message { get; set; }

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Catch_Source_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Catch_Source_Description))]
        [IsOut]
        public string Source { get; set; }

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Catch_StackTrace_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Catch_StackTrace_Description))]
        [IsOut]
        public string StackTrace { get; set; }

        public override void Execute(int? optionID)
        {
            Exception = (BranchData as ScriptExceptionInfo)?.Exception;
            Message = Exception?.Message;
            Source = Exception?.Source;
            StackTrace = Exception?.StackTrace;
        }
    }
}
