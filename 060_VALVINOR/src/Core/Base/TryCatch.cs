/*
 * Activity that runs its Try child and, once an exception has been recorded in CurrentException,
 * branches to Catch with it. Execute moves the recorded exception into a field and clears the
 * property. Next returns Branch<Try> when no exception was taken and Branch<Catch> with the
 * exception otherwise.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_TryCatch_ScreenName")]
    [LocalizableDescription("Activities_TryCatch_Description")]
    [CanHasChilds(false)]
    [Childs(typeof(Try), typeof(Catch), typeof(Finally))]
    [LocalizablePath("Activities_TryCatch_Path")]
    [Image(typeof(TryCatch), "BR.BaseActivities.Icons.trycatch.svg")]
    [DisallowExceptionHandling]
    [DisplayAsTree]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 60)]
    public class TryCatch : Activity
    {
        protected ScriptExceptionInfo _currentException;

        /// <summary>
        /// Последняя ошибка, возникшая в ветке Try. Устанавливается контекстом
        /// </summary>
        internal ScriptExceptionInfo CurrentException { get; set; }

        public override void Execute(int? optionID)
        {
            _currentException = CurrentException;
            // Because the property is cleared here, each exception is handled once, and the next
            // Execute with no new error goes back to Try.
            CurrentException = null;
        }

        public override ControlAction Next()
        {
            return _currentException == null ? ControlAction.Branch<Try>()
                                             : ControlAction.Branch<Catch>(_currentException);
        }
    }
}
