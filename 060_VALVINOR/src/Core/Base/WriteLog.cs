/*
 * Activity that exposes Text and a log Level defaulting to Info. Its Execute body is empty, so
 * running it changes nothing in this class.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_WriteLog_ScreenName")]
    [LocalizableRepresentation("Activities_WriteLog_Representation")]
    [LocalizableDescription("Activities_WriteLog_Description")]
    [LocalizablePath("Activities_ExecuteScript_Path")]
    [Image(typeof(WriteLog), "BR.BaseActivities.Icons.write_log.svg")]
    [DisallowExceptionHandling]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 190)]
    public class WriteLog : Activity
    {
        [LocalizableScreenName("Activities_WriteLog_Text_ScreenName")]
        [LocalizableDescription("Activities_WriteLog_Text_Description")]
        public string Text { get; set; }

        [LocalizableScreenName("Activities_WriteLog_Level_ScreenName")]
        [LocalizableDescription("Activities_WriteLog_Level_Description")]
        public LogLevel Level { get; set; } = LogLevel.Info;

        /// <summary>
        /// Neither Text nor Level is read during execution here.
        /// </summary>
        public override void Execute(int? optionID)
        {
        }
    }
}
