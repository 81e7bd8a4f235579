/*
 * Counting loop activity that steps an index from From to To inclusive, counting up or down.
 * Execute and Next are called as a pair on each pass. The first Execute captures From and the
 * direction, and later calls move one step. Next returns Default to keep looping, or Next once the
 * index has passed To. Reset clears only the start flag, so the next Execute starts over from the
 * current From.
 */
using System;
using System.ComponentModel.DataAnnotations;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;

namespace VALVINOR.Core.Base
{
    [IsLoop]
    [CanHasChilds]
    [LocalizableScreenName("Activities_LoopFor_ScreenName")]
    [LocalizableDescription("Activities_LoopFor_Description")]
    [LocalizableRepresentation("Activities_LoopFor_Representation")]
    [LocalizablePath("Activities_LoopFor_Path")]
    [Image(typeof(LoopFor), "BR.BaseActivities.Icons.loop.png")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 50, 10)]
    public class LoopFor : Activity, IResettableActivity
    {
        private bool _hasStarted;
        private bool _isReversed;
        private int _currentIndex;

        [LocalizableScreenName("Activities_LoopFor_From_ScreenName")]
        [LocalizableDescription("Activities_LoopFor_From_Description")]
        [IsRequired]
        public int From { get; set; }
        [LocalizableScreenName("Activities_LoopFor_To_ScreenName")]
        [LocalizableDescription("Activities_LoopFor_To_Description")]
        [IsRequired]
        public int To { get; set; }
        [LocalizableScreenName("Activities_LoopFor_Index_ScreenName")]
        [LocalizableDescription("Activities_LoopFor_Index_Description")]
        [IsRequired, IsOut(true, true)]
        public int Index { get; set; }

        public override void Execute(int? optionID)
        {
            if (!_hasStarted)
            {
                _currentIndex = From;
                // The direction is fixed on the first pass. With From equal to To the loop counts
                // upward and the body runs once.
                _isReversed = From > To;
                _hasStarted = true;
            }
            else
            { 
                _currentIndex += _isReversed ? -1 : 1;
            }

            Index = _currentIndex;
        }


        public override ControlAction Next()
        {
            // This check runs after Execute's step. For From=1 and To=3 the index goes 1, 2, 3
            // with Default each time; then 4 exceeds To, the loop ends and Index is left at 4.
            if (_isReversed ? _currentIndex < To : _currentIndex > To)
            {
                Reset();

                return Engine.ControlActions.ControlAction.Next;
            }
            else
            {
                return Engine.ControlActions.ControlAction.Default;
            }
        }

        #region IResettableActivity

        public void Reset()
        { 
            _hasStarted = false;
        }

        #endregion
    }
}
