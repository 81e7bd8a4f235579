using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Runs IfTrue when Condition holds; otherwise the first ElseIf whose condition holds, or
    /// IfFalse.
    /// </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_If_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_If_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_If_Representation))]
    [LocalizablePath(nameof(LocalizedStrings.Activities_If_Path))]
    [CanHasChilds(typeof(ElseIf))]
    [Childs(typeof(IfTrue), typeof(IfFalse))]
    [DisplayAsTree]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class If : Activity
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_If_Condition_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_If_Condition_Description))]
        [IsRequired]
        public bool Condition { get; set; }

        public override void Execute(int? optionID)
        { }

        public override ControlAction Next()
        {
            return Condition ? ControlAction.Branch<IfTrue>() : ControlAction.Branch<ElseIf, IfFalse>(null);
        }
    }

    /// <summary> An extra condition of an If, tried in order after the If's own condition failed. </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_ElseIf_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_ElseIf_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_ElseIf_Representation))]
    [CanHasChilds]
    [OnlyForParents(typeof(If))]
    [NotForUser]
    public class ElseIf : Activity
    {
        [LocalizableScreenName(nameof(LocalizedStrings.Activities_If_Condition_ScreenName))]
        [LocalizableDescription(nameof(LocalizedStrings.Activities_If_Condition_Description))]
        [IsRequired]
        public bool Condition { get; set; }

        public override void Execute(int? optionID)
        { }

        /// <summary> Its branch runs only when the condition holds. </summary>
        public override ControlAction Next() => Condition ? ControlAction.Default : ControlAction.Next;
    }
}
