/*
 * Outputs the calendar's working days between StartDate and EndDate. It relies on the base classes
 * to reject a null calendar and unset dates before the override here runs, so the body only
 * forwards the checked values and stores the result.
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
    [LocalizableScreenName(nameof(Resources.GetWorkingDaysActivity_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetWorkingDaysActivity_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GetWorkingDaysActivity_Representation), typeof(Resources))]
    [PathIndex(10, 140, 50, 30)]
    public sealed class GetWorkingDaysActivity : UseWorkCalendarRangeActivity
    {
        /// <summary>
        /// An output property that is written once per successful run and replaced, not merged, on
        /// the next run.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetWorkingDaysActivity_WorkingDays_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetWorkingDaysActivity_WorkingDays_Description), typeof(Resources))]
        [IsOut]
        public List<DateTime> WorkingDays { get; set; }


        protected override void Execute(IWorkCalendar workCalendar, DateTime startDate, DateTime endDate)
        {
            // How the range bounds are treated, for example whether the end date is included, is
            // decided by the calendar, not by this activity.
            this.WorkingDays = workCalendar.GetWorkingDays(startDate, endDate);
        }
    }
}
