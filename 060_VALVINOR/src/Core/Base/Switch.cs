/*
 * Branching activity that chooses among Case children by Expression, with a DefaultCase child
 * declared as a built-in child. Execute does nothing. Next builds a Branch action typed with Case
 * and DefaultCase and carrying the current Expression, and leaves the matching to the engine.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Класс, реализующий Switch Activity
    /// </summary>
    [LocalizableScreenName("Activities_Switch_ScreenName", typeof(LocalizedStrings))]
    [LocalizableRepresentation("Activities_Switch_Representation", typeof(LocalizedStrings))]
    [LocalizableDescription("Activities_Switch_Description", typeof(LocalizedStrings))]
    [LocalizablePath("Activities_Switch_Path", typeof(LocalizedStrings))]
    [Image(typeof(Switch), "BR.BaseActivities.Icons.switch.svg")]
    [CanHasChilds(typeof(Case), typeof(DefaultCase))]
    [Childs(typeof(DefaultCase))]
    [DisplayAsTree]
    public sealed class Switch: Activity
    {
        [LocalizableScreenName("Activities_Switch_Expression_ScreenName")]
        [LocalizableDescription("Activities_Switch_Expression_Description")]
        [IsRequired]
        public object Expression { get; set; }

        /// <summary>
        /// Выполнить активити
        /// </summary>
        public override void Execute(int? optionID)
        {
           
        }

        /// <summary>
        /// Expression is read when Next runs, so its value at that moment is what the branch
        /// receives.
        /// </summary>
        public override ControlAction Next()
        {
            return Engine.ControlActions.ControlAction.Branch<Case, DefaultCase>(Expression);
        }
    }
}
