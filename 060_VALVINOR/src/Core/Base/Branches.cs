using VALVINOR.Core.Attributes;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    /// <summary> Branch of an If run when its condition is true. </summary>
    [CanHasChilds]
    [NotForUser]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_IfTrue_ScreenName))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_IfTrue_Representation))]
    public class IfTrue : Activity
    {
        public override void Execute(int? optionID)
        { }
    }

    /// <summary> Branch of an If run when neither its condition nor any ElseIf holds. </summary>
    [CanHasChilds]
    [NotForUser]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_IfFalse_ScreenName))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_IfFalse_Representation))]
    public class IfFalse : Activity
    {
        public override void Execute(int? optionID)
        { }
    }

    /// <summary> Branch of a Switch run when no Case matches. </summary>
    [CanHasChilds]
    [NotForUser]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_DefaultCase_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_DefaultCase_Description))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_DefaultCase_Representation))]
    [LocalizablePath(nameof(LocalizedStrings.Activities_DefaultCase_Path))]
    public class DefaultCase : Activity
    {
        public override void Execute(int? optionID)
        { }
    }

    /// <summary> Branch of a TryCatch that always runs last. </summary>
    [CanHasChilds]
    [NotForUser]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_Finally_ScreenName))]
    public class Finally : Activity
    {
        public override void Execute(int? optionID)
        { }
    }

    /// <summary> Branch of a TryFix run after the Try branch failed, before the retry. </summary>
    [CanHasChilds]
    [NotForUser]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_Fix_ScreenName))]
    [LocalizableRepresentation(nameof(LocalizedStrings.Activities_Fix_Representation))]
    public class Fix : Activity
    {
        public override void Execute(int? optionID)
        { }
    }

    /// <summary> Groups steps; ReturnFromContainer leaves the innermost one. </summary>
    [CanHasChilds]
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_Container_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_Container_Description))]
    [LocalizablePath(nameof(LocalizedStrings.Activities_Container_Path))]
    public class Container : Activity
    {
        public override void Execute(int? optionID)
        { }
    }

    /// <summary> A note in the script; StepFactory makes a CommentStep for it, so it never runs. </summary>
    [LocalizableScreenName(nameof(LocalizedStrings.Activities_Comment_ScreenName))]
    [LocalizableDescription(nameof(LocalizedStrings.Activities_Comment_Description))]
    public class Comment : Activity
    {
        public override void Execute(int? optionID)
        { }
    }

    /// <summary> Leaves the innermost container (used by flowchart arrows that lead nowhere). </summary>
    [NotForUser]
    [DisallowExceptionHandling]
    public class ReturnFromContainer : Activity
    {
        public override void Execute(int? optionID)
        { }

        public override Engine.ControlActions.ControlAction Next() => Engine.ControlActions.ControlAction.ReturnFromContainer;
    }
}
