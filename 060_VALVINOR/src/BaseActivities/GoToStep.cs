/*
 * Defines a step that moves the workflow to another step identified by a string ID. GoToBase
 * carries the shared attributes and a do-nothing Execute, so the jump happens only through Next.
 * GoToStep overrides Next to return a control action that targets its GUID. GoToStep redeclares
 * GUID with new, which gives it storage separate from the base property, and Next reads the
 * derived one.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.BaseActivities
{
    /// <summary>
    /// THe base class for navigation between steps.
    /// </summary>
    [PathIndex(10, 110)]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [LocalizablePath(nameof(LocalizedStrings.Activities_GoToStep_Path), typeof(LocalizedStrings))]
    [Image(typeof(ConditionalGoTo), "VALVINOR.BaseActivities.Icons.goto.svg")]
    public abstract class GoToBase : Core.Activity
    {
        /// <summary>
        /// Gets or sets id of the step to navigate to
        /// </summary>
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_GoToStep_GUID_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_GoToStep_GUID_Description), typeof(LocalizedStrings))]
        [IsRequired]
        [IsGoToTargetSelector]
        public string GUID { get; set; }

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        { }
    }

    /// <summary>
    /// Navigates to the step with the specified ID
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_GoToStep_ScreenName), typeof(LocalizedStrings))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_GoToStep_Description), typeof(LocalizedStrings))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_GoToStep_Representation), typeof(LocalizedStrings))]
    public class GoToStep : GoToBase
    {
        /// <summary>
        /// Internal, so the public-getter-and-setter filter in Activity.ReadProps leaves it out of
        /// the editable properties. It is passed to StepByID as the context for the jump and stays
        /// null unless code inside the assembly sets it.
        /// </summary>
        internal Context FixedContext { get; set; }

        /// <inheritdoc/>
        [IsRequired]
        [IsGoToTargetSelector]
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_GoToStep_GUID_ScreenName), typeof(LocalizedStrings))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_GoToStep_GUID_Description), typeof(LocalizedStrings))]
        public new string GUID { get; set; }

        /// <inheritdoc/>
        public override ControlAction Next()
        {
            return ControlAction.StepByID(GUID, null, FixedContext);
        }
    }
}
