/*
 * Loop activity that repeats while Condition is true and counts passes in Counter. Execute
 * increments the counter on each pass. Next then checks Condition: it returns Default to continue,
 * or resets the count and returns Next to leave.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;

namespace VALVINOR.Core.Base
{
    [LocalizableScreenName("Activities_LoopWhile_ScreenName")]
    [LocalizableDescription("Activities_LoopWhile_Description")]
    [IsLoop]
    [CanHasChilds]
    [LocalizableRepresentation("Activities_LoopWhile_Representation")]
    [LocalizablePath("Activities_LoopWhile_Path")]
    [Image(typeof(LoopWhile), "BR.BaseActivities.Icons.loop.png")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 50, 20)]
    public class LoopWhile : Activity, IResettableActivity
    {
        private int _currentIndex;

        [LocalizableScreenName("Activities_LoopWhile_Condition_ScreenName")]
        [LocalizableDescription("Activities_LoopWhile_Condition_Description")]
        [IsRequired]
        public bool Condition { get; set; }

        [LocalizableScreenName("Activities_LoopWhile_Counter_ScreenName")]
        [LocalizableDescription("Activities_LoopWhile_Counter_Description")]
        [IsOut(true, true)]
        public int Counter { get; set; }


        public override void Execute(int? optionID)
        {
            // The pre-increment makes Counter 1-based, so the first pass publishes 1 and the third
            // publishes 3.
            Counter = ++_currentIndex;
        }

        public override ControlAction Next()
        {
            // Condition is read after Execute has counted the pass, so with Condition false at the
            // first check Counter still shows 1. On exit the internal count goes back to 0 while
            // Counter keeps its last value.
            if (Condition)
            {
                return Engine.ControlActions.ControlAction.Default;
            }
            else
            {
                Reset();

                return Engine.ControlActions.ControlAction.Next; 
            }
        }

        #region IResettableActivity

        public void Reset()
        { 
            _currentIndex = 0;
        }

        #endregion
    }
}
