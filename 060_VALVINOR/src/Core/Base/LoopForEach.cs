/*
 * Loop activity that walks an enumerable value, a DataTable's rows or a DataRow's cell values, one
 * item per pass. The first Execute builds an enumerator and keeps it in a field. Each Execute
 * advances it and publishes the item in Iterator and the 1-based position in Counter. When the
 * items run out, Execute resets this state, and the following Next sees the null enumerator and
 * returns Next to leave the loop. While items remain, Next returns Default.
 */
using System.Collections;
using System.Data;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Enums;
using VALVINOR.Properties;

namespace VALVINOR.Core.Base
{
    [IsLoop]
    [CanHasChilds]
    [PathIndex(10, 50, 30)]
    [Image(typeof(LoopForEach), "BR.BaseActivities.Icons.loop.png")]
    [LocalizablePath("Activities_LoopForEach_Path")]
    [LocalizableScreenName("Activities_LoopForEach_ScreenName")]
    [LocalizableDescription("Activities_LoopForEach_Description")]
    [LocalizableRepresentation("Activities_LoopForEach_Representation")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class LoopForEach : Activity, IResettableActivity
    {
        private IEnumerator _enumerator;
        private int _currentIndex;

        [LocalizableScreenName("Activities_LoopForEach_Collection_ScreenName")]
        [LocalizableDescription("Activities_LoopForEach_Collection_Description")]
        [IsRequired]
        public object Collection { get; set; }
        [IsRequired, IsOut(isDynamic: true), IsDynamicType("Collection")]
        [LocalizableScreenName("Activities_LoopForEach_Iterator_ScreenName")]
        [LocalizableDescription("Activities_LoopForEach_Iterator_Description")]
        public object Iterator { get; set; }
        [IsOut(isDynamic: true, isUseType: true)]
        [LocalizableScreenName("Activities_LoopForEach_Counter_ScreenName")]
        [LocalizableDescription("Activities_LoopForEach_Counter_Description")]
        public int Counter { get; set; }

        public override void Execute(int? optionID)
        {
            if (_enumerator == null)
            {
                IEnumerator enumerator;

                // Types are tried in order: IEnumerable first, then DataTable, then DataRow. Any
                // other value, null included, raises a PropertyException.
                if (!(Collection is IEnumerable e))
                {
                    if (Collection is DataTable table)
                    {
                        enumerator = table.Rows.GetEnumerator();
                    }
                    else
                    {
                        if (Collection is DataRow row)
                        {
                            enumerator = row.ItemArray.GetEnumerator();
                        }
                        else
                        {
                            throw new PropertyException(nameof(Collection),
                                LocalizedStrings.Activities_LoopForEach_CollectionException);
                        }
                    }
                }
                else
                {
                    enumerator = e.GetEnumerator();
                }

                // The enumerator is kept across passes and is rebuilt only after Reset, so
                // changing Collection mid-loop has no effect until the loop ends.
                _enumerator = enumerator;
            }

            // An empty collection ends on the first pass: MoveNext fails, Reset runs and Counter
            // reads 0.
            if (_enumerator.MoveNext())
            {
                _currentIndex++;
                Iterator = _enumerator.Current;
            }
            else
            {
                Reset();
            }

            // Counter is also assigned after Reset, so on the exit pass it reads 0 and not the
            // last position.
            Counter = _currentIndex;
        }

        public override ControlAction Next()
        {
            // A null enumerator here means the preceding Execute ran out of items and reset.
            return _enumerator == null ? Engine.ControlActions.ControlAction.Next : Engine.ControlActions.ControlAction.Default;
        }

        #region IResettableActivity

        public void Reset()
        {
            _currentIndex = 0;
            Iterator = null;
            _enumerator = null;
        }

        #endregion
    }
}
