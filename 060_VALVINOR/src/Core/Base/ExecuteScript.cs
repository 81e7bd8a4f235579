using System.IO;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Runs another script file (relative paths are resolved from the calling script's folder by
    /// the engine) with the given parameter expressions, within Timeout seconds when set.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteScript_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteScript_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_ExecuteScript_Representation))]
    [LocalizablePath(nameof(LocalizedStrings.Activities_ExecuteScript_Path))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class ExecuteScript : Activity
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteScript_FilePath_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteScript_FilePath_Description))]
        [IsRequired]
        public string FilePath { get; set; }

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteScript_Parameters_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteScript_Parameters_Description))]
        public ExpressionArguments Parameters { get; set; }

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_ExecuteScript_Timeout_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_ExecuteScript_Timeout_Description))]
        public int Timeout { get; set; }

        /// <summary> Checks the script file; the engine then runs it. </summary>
        public override void Execute(int? optionID)
        {
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                throw new PropertyException(nameof(FilePath), LocalizedStrings.ScriptPathError_EmptyPath);
            }

            if (!File.Exists(FilePath))
            {
                throw new PropertyException(nameof(FilePath), string.Format(LocalizedStrings.ScriptPathError_WrongPath, FilePath));
            }
        }
    }
}
