/*
 * Child container that TryCatch and TryFix branch into; Execute does nothing, and its children do
 * the work.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace VALVINOR.Core.Base
{
    [CanHasChilds]
    [NotForUser]
    [LocalizableScreenName("Activities_Try_ScreenName")]
    [Image(typeof(Try), "BR.BaseActivities.Icons.try.png")]
    public class Try : Activity
    {
        public override void Execute(int? optionID)
        { }
    }
}
