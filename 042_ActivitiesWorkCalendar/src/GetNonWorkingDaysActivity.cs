/*
 * Outputs the calendar's non-working days between two dates. Control passes through two base
 * layers first: UseWorkCalendarActivity rejects a null calendar, then UseWorkCalendarRangeActivity
 * rejects unset start or end dates, and only then is the override here called with both dates.
 */
using System;
using System.Collections.Generic;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using VALVINOR.Enums;
using Activities.WorkCalendar.Properties;
using Activities.WorkCalendar.Core;

namespace Activities.WorkCalendar
{
    [LocalizableScreenName(nameof(Resources.GetNonWorkingDaysActivity_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetNonWorkingDaysActivity_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GetNonWorkingDaysActivity_Representation), typeof(Resources))]
    [PathIndex(10, 140, 50, 70)]
    public sealed class GetNonWorkingDaysActivity : UseWorkCalendarRangeActivity
    {
        /// <summary>
        /// An output property that is set only when both date checks and the calendar check have
        /// passed.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetNonWorkingDaysActivity_NonWorkingDays_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetNonWorkingDaysActivity_NonWorkingDays_Description), typeof(Resources))]
        [IsOut]
        public List<DateTime> NonWorkingDays { get; set; }


        protected override void Execute(IWorkCalendar workCalendar, DateTime startDate, DateTime endDate)
        {
            // The dates reach the calendar exactly as entered, including any time-of-day part and
            // in whatever order they were given.
            this.NonWorkingDays = workCalendar.GetNonWorkingDays(startDate, endDate);
        }

        
    }
}
