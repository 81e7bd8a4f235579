/*
 * Reports whether a chosen date is a working day in the supplied calendar. After the inherited
 * null check on WorkCalendar, the override treats an unset Date as missing input and then asks the
 * calendar about that date.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using Activities.WorkCalendar.Core;
using Activities.WorkCalendar.Properties;

namespace Activities.WorkCalendar
{
    [LocalizableScreenName(nameof(Resources.IsWorkDayActivity_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.IsWorkDayActivity_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.IsWorkDayActivity_Representation), typeof(Resources))]
    [PathIndex(10, 140, 50, 50)]
    public sealed class IsWorkDayActivity : UseWorkCalendarActivity
    {
        /// <summary>
        /// DateTime is a value type, so it can never be null; an unset Date instead holds
        /// default(DateTime), which the Execute method checks for explicitly.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.IsWorkDayActivity_Date_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.IsWorkDayActivity_Date_Description), typeof(Resources))]
        [IsDateTimeChooser]
        [IsRequired]
        public DateTime Date { get; set; }

        [LocalizableScreenName(nameof(Resources.IsWorkDayActivity_IsWorkDay_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.IsWorkDayActivity_IsWorkDay_Description), typeof(Resources))]
        [IsOut]
        public bool IsWorkDay { get; set; }


        protected override void Execute(int? optionID, IWorkCalendar workCalendar)
        {
            // default(DateTime) is 0001-01-01 00:00:00, so that exact value is rejected as if no
            // date had been entered. For example, a Date of 0001-01-01 00:00:01 passes this check
            // and goes on to the calendar.
            if (this.Date == default(DateTime))
                throw new ArgumentNullException(nameof(this.Date), Resources.IsWorkDayActivity_Date_IsNullError);

            // The full Date, including any time part, is passed on unchanged.
            this.IsWorkDay = workCalendar.IsWorkDay(this.Date);
        }

    }
}
