/*
 * Activity that does no work when executed and always answers Next with the SmoothStop control
 * action.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_SmoothStop_ScreenName")]
    [LocalizableDescription("Activities_SmoothStop_Description")]
    [LocalizableRepresentation("Activities_SmoothStop_Representation")]
    [LocalizablePath("Activities_Base", typeof(LocalizedStrings))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class SmoothStop : Activity
    {
        /// <summary>
        /// Empty on purpose: the effect comes only from the action Next returns.
        /// </summary>
        public override void Execute(int? optionID) { }

        public override ControlAction Next()
        {
            return Engine.ControlActions.ControlAction.SmoothStop;
        }
    }
}
