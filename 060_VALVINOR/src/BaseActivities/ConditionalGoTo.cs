using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Properties;

namespace VALVINOR.BaseActivities
{
    /// <summary>
    /// Navigates to the step with the given ID when Condition holds; otherwise goes on with the
    /// next step.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_GoToStep_ScreenName), typeof(LocalizedStrings))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_GoToStep_Description), typeof(LocalizedStrings))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_GoToStep_Condition_Representation), typeof(LocalizedStrings))]
    public class ConditionalGoTo : GoToBase
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_ConditionalGoTo_Condition_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_ConditionalGoTo_Condition_Description), typeof(LocalizedStrings))]
        [IsRequired]
        public bool Condition { get; set; }

        public override ControlAction Next()
        {
            return Condition ? ControlAction.StepByID(GUID, null, null) : ControlAction.Next;
        }
    }
}
