/*
 * Activity that always throws when executed. Option 0 raises a new Exception built from Text, and
 * any other option throws the configured Exception object.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_ThrowExceprion_ScreenName")]
    [LocalizablePath("Activities_ThrowExceprion_Path")]
    [LocalizableDescription("Activities_ThrowExceprion_Description")]
    [Image(typeof(ThrowException), "BR.BaseActivities.Icons.throw_exception.svg")]
    [LocalizableOptionList(new[] { "Activities_ThrowExceprion_Option0", "Activities_ThrowExceprion_Option1" })]
    [DisallowExceptionHandling]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 80)]
    public class ThrowException : Activity
    {
        [LocalizableScreenName("Activities_ThrowExceprion_Text_ScreenName")]
        [LocalizableDescription("Activities_ThrowExceprion_Text_Description")]
        [IsRequired]
        [Options(0)]
        public string Text { get; set; }

        [LocalizableScreenName("Activities_ThrowExceprion_Exception_ScreenName")]
        [LocalizableDescription("Activities_ThrowExceprion_Exception_Description")]
        [IsRequired]
        [Options(1)]
        public Exception Exception { get; set; }


        public override void Execute(int? optionID)
        {
            if (optionID == 0)
            {
                // The message carries Text unchanged; a null Text gives the default Exception
                // message.
                throw new Exception(Text);
            }
            else
            {
                // A null or missing option also lands here. If Exception is null, the throw
                // statement raises a NullReferenceException.
                throw Exception;
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            // Only option 0 selects the first text; null and all other values get the second.
            return (optionID == 0) ? LocalizedStrings.Activities_ThrowExceprion_Representation_Option0 :
                    LocalizedStrings.Activities_ThrowExceprion_Representation_Option1;
        }
    }
}
