using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Copies Value into the variable that the To expression names.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_Assign_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_Assign_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_Assign_Representation))]
    [LocalizablePath("Activities_Base")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class Assign : Activity
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Assign_Value_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Assign_Value_Description))]
        [IsRequired]
        public object Value { get; set; }

        [LocalizableScreenName(nameof(LocalizedStrings.Activities_Assign_To_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_Assign_To_Description))]
        [IsRequired]
        [IsOut(true, false)]
        public object To { get; set; }

        public override void Execute(int? optionID)
        {
            To = Value;
        }
    }
}
