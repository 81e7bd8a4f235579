/*
 * Adds a required date range to the calendar activities. The call chain runs from Execute(int?) in
 * UseWorkCalendarActivity, which checks the calendar, to the override here, which checks both
 * dates, and finally to the three-argument abstract Execute that subclasses implement. Subclasses
 * therefore receive a non-null calendar and two dates that are not default(DateTime).
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.WorkCalendar.Properties;
using Activities.WorkCalendar.Core;

namespace Activities.WorkCalendar
{
    public abstract class UseWorkCalendarRangeActivity : UseWorkCalendarActivity
    {
        [LocalizableScreenName(nameof(Resources.UseWorkCalendarRangeActivity_StartDate_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.UseWorkCalendarRangeActivity_StartDate_Description), typeof(Resources))]
        [IsDateTimeChooser]
        [IsRequired]
        public DateTime StartDate { get; set; }

        [LocalizableScreenName(nameof(Resources.UseWorkCalendarRangeActivity_EndDate_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.UseWorkCalendarRangeActivity_EndDate_Description), typeof(Resources))]
        [IsDateTimeChooser]
        [IsRequired]
        public DateTime EndDate { get; set; }


        /// <summary>
        /// Subclasses implement this overload and receive values that have already been validated.
        /// </summary>
        protected abstract void Execute(IWorkCalendar workCalendar, DateTime startDate, DateTime endDate);


        protected override void Execute(int? optionID, IWorkCalendar workCalendar)
        {
            // DateTime cannot be null, so default(DateTime), which is 0001-01-01 00:00:00, stands
            // for an unset date. StartDate is checked before EndDate, so when both are unset the
            // error names StartDate.
            if (this.StartDate == default(DateTime))
                throw new ArgumentNullException(nameof(this.StartDate), Resources.UseWorkCalendarRangeActivity_StartDate_IsNullError);

            if (this.EndDate == default(DateTime))
                throw new ArgumentNullException(nameof(this.EndDate), Resources.UseWorkCalendarRangeActivity_EndDate_IsNullError);

            // No ordering is enforced, so a StartDate later than EndDate, such as 10 March to 1
            // March, is passed on to the subclass unchanged.
            this.Execute(workCalendar, this.StartDate, this.EndDate);
        }
    }
}
