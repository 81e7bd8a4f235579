/*
 * Activity that ends execution with one of two return actions chosen by option. Execute maps the
 * option to an action and stores it, and Next hands that action to the engine. GetRepresentation
 * picks the display text for the option.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_Return_ScreenName")]
    [LocalizablePath("Activities_Return_Path", typeof(LocalizedStrings))]
    [LocalizableDescription("Activities_Return_Description")]
    [Image(typeof(Return), "BR.BaseActivities.Icons.return.svg")]
    [LocalizableOptionList(typeof(LocalizedStrings), new[] { "Activities_Return_Option0", "Activities_Return_Option1" })]
    [DisallowExceptionHandling]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 120)]
    public class Return : Activity
    {
        // Starts as a plain Return, which Next gives if it is called before Execute.
        private ControlAction _action = ControlAction.Return;


        public override void Execute(int? optionID)
        {
            // A missing option is treated like option 0. Any value other than 0 or 1 throws before
            // the stored action changes.
            _action = optionID switch
            {
                null or 0 => ControlAction.Return,
                1 => ControlAction.ReturnFromContainer,
                _ => throw new ArgumentOutOfRangeException(nameof(optionID), optionID, null)
            };
        }

        public override Engine.ControlActions.ControlAction Next()
        {
            return _action;
        }

        public override string GetRepresentation(int? optionID)
        {
            // Unlike Execute, a null option here gives an empty string and not the option 0 text.
            return optionID switch
            {
                0 => LocalizedStrings.Activities_Return_Representation_Option0,
                1 => LocalizedStrings.Activities_Return_Representation_Option1,
                _ => string.Empty
            };
        }
    }
}
