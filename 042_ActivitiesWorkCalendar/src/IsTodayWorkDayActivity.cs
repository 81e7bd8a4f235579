/*
 * Reports whether the current day is a working day according to the supplied work calendar. The
 * inherited Execute(int?) validates the calendar input before the override runs, and this activity
 * has no date input of its own.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using VALVINOR.Enums;
using Activities.WorkCalendar.Properties;
using Activities.WorkCalendar.Core;

namespace Activities.WorkCalendar
{
    [LocalizableScreenName(nameof(Resources.IsTodayWorkDayActivity_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.IsTodayWorkDayActivity_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.IsTodayWorkDayActivity_Representation), typeof(Resources))]
    [PathIndex(10, 140, 50, 40)]
    public sealed class IsTodayWorkDayActivity : UseWorkCalendarActivity
    {
        /// <summary>
        /// An output flag that stays at its previous value, false by default, if the run throws
        /// before assignment.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.IsTodayWorkDayActivity_IsTodayWorkDay_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.IsTodayWorkDayActivity_IsTodayWorkDay_Description), typeof(Resources))]
        [IsOut]
        public bool IsTodayWorkDay { get; set; }


        protected override void Execute(int? optionID, IWorkCalendar workCalendar)
        {
            // The calendar is called with no argument, so which date counts as today is settled
            // inside the calendar, not by any input here.
            this.IsTodayWorkDay = workCalendar.IsTodayWorkDay();
        }
    }
}
