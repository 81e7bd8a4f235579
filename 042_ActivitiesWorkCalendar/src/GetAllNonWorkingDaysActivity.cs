/*
 * Outputs the work calendar's full list of non-working days. The inherited Execute(int?) first
 * rejects a null WorkCalendar input and only then calls the override here, which stores whatever
 * list the calendar returns.
 */
using System;
using System.Collections.Generic;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using Activities.WorkCalendar.Properties;
using Activities.WorkCalendar.Core;

namespace Activities.WorkCalendar
{
    [LocalizableScreenName(nameof(Resources.GetAllNonWorkingDaysActivity_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetAllNonWorkingDaysActivity_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GetAllNonWorkingDaysActivity_Representation), typeof(Resources))]
    [PathIndex(10, 140, 50, 60)]
    public sealed class GetAllNonWorkingDaysActivity : UseWorkCalendarActivity
    {
        /// <summary>
        /// An output property that is filled only after a successful run; until then it keeps its
        /// previous value, which may be null.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetAllNonWorkingDaysActivity_AllNonWorkingDays_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetAllNonWorkingDaysActivity_AllNonWorkingDays_Description), typeof(Resources))]
        [IsOut]
        public List<DateTime> AllNonWorkingDays { get; set; }


        protected override void Execute(int? optionID, IWorkCalendar workCalendar)
        {
            // The list is reassigned on every run, so the output always reflects the latest
            // calendar and is never merged with earlier results.
            this.AllNonWorkingDays = workCalendar.GetAllNonWorkingDays();
        }
    }
}
