/*
 * Outputs the work calendar's full list of working days. The inherited Execute(int?) throws when
 * the WorkCalendar input is null, and otherwise passes that calendar to the override here, which
 * stores the returned list.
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
    [LocalizableScreenName(nameof(Resources.GetAllWorkingDaysActivity_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetAllWorkingDaysActivity_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GetAllWorkingDaysActivity_Representation), typeof(Resources))]
    [PathIndex(10, 140, 50, 20)]
    public sealed class GetAllWorkingDaysActivity : UseWorkCalendarActivity
    {
        /// <summary>
        /// An output property that is written only when Execute completes; a run that throws leaves
        /// it unchanged.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetAllWorkingDaysActivity_AllWorkingDays_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetAllWorkingDaysActivity_AllWorkingDays_Description), typeof(Resources))]
        [IsOut]
        public List<DateTime> AllWorkingDays { get; set; }


        protected override void Execute(int? optionID, IWorkCalendar workCalendar)
        {
            // Each run replaces the reference with the calendar's new list and does not append to
            // the previous one.
            this.AllWorkingDays = workCalendar.GetAllWorkingDays();
        }
    }
}
