/*
 * Builds a work calendar from a CSV file and publishes it as the WorkCalendar output, which the
 * other calendar activities take as their required input. Execute runs in a fixed order: it
 * rejects a null path, rejects a path that does not name an existing file, creates a new
 * CsvWorkCalendar, and then has it read the non-working days from that file.
 */
using System;
using System.IO;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using VALVINOR.Enums;
using Activities.WorkCalendar.Properties;
using Activities.WorkCalendar.Core;

namespace Activities.WorkCalendar
{
    [LocalizableScreenName(nameof(Resources.ReadWorkCalendarActivity_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReadWorkCalendarActivity_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ReadWorkCalendarActivity_Representation), typeof(Resources))]
    [SuggestedForFileTypes(nameof(FileName), ".csv")]
    [PathIndex(10, 140, 50, 10)]
    public sealed class ReadWorkCalendarActivity : WorkCalendarActivity
    {
        [LocalizableScreenName(nameof(Resources.ReadWorkCalendarActivity_CalendarLink_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadWorkCalendarActivity_CalendarLink_Description), typeof(Resources))]
        [IsLinkSelector("http://xmlcalendar.ru/", true)]
        public Object CalendarLink { get; set; }


        /// <summary>
        /// A required path to the CSV file; the file chooser opens an existing file rather than
        /// saving one.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ReadWorkCalendarActivity_FileName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadWorkCalendarActivity_FileName_Description), typeof(Resources))]
        [IsRequired]
        [IsFilePathChooser(FileType.Open)]
        public string FileName { get; set; }


        /// <summary>
        /// An output property that every run replaces with a newly built calendar, so activities
        /// reading it see only the latest file.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.WorkCalendar_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WorkCalendar_Description), typeof(Resources))]
        [IsOut]
        public IWorkCalendar WorkCalendar { get; set; }


		public override void Execute(int? optionID)
		{
            // Only null is caught here; an empty string passes this check, but File.Exists("")
            // returns false, so the next check throws FileNotFoundException instead.
            if (this.FileName == null)
                throw new ArgumentNullException(nameof(this.FileName), Resources.ReadWorkCalendarActivity_FileName_IsNullError);

            // File.Exists also returns false for a directory path or for a file the process is not
            // allowed to see, so those cases raise the same file-not-found error.
            if (!File.Exists(this.FileName))
                throw new FileNotFoundException(Resources.ReadWorkCalendarActivity_FileName_FileIsMissingError);

            // A fresh instance is created on each run, so an earlier calendar is never reused or
            // added to.
            this.WorkCalendar = new CsvWorkCalendar();
            this.WorkCalendar.ReadNonWorkingDaysFromCsv(this.FileName);
		}


	}
}
