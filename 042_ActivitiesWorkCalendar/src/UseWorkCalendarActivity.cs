/*
 * Provides the shared entry point for activities that need an existing work calendar. The public
 * Execute(int?) rejects a null WorkCalendar input and then hands it to the protected abstract
 * overload, which is the method subclasses implement.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;

using Activities.WorkCalendar.Core;
using Activities.WorkCalendar.Properties;


namespace Activities.WorkCalendar
{
    public abstract class UseWorkCalendarActivity : WorkCalendarActivity
    {
        [LocalizableScreenName(nameof(Resources.WorkCalendar_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WorkCalendar_Description), typeof(Resources))]
        [IsRequired]
        public IWorkCalendar WorkCalendar { get; set; }


        /// <summary>
        /// Called only by the method below, after WorkCalendar is known to be non-null.
        /// </summary>
        protected abstract void Execute(int? optionID, IWorkCalendar workCalendar);


        public override void Execute(int? optionID)
        {
            // This check runs before any subclass code, so overrides can use workCalendar without
            // testing it for null.
            if (this.WorkCalendar == null)
                throw new ArgumentNullException(nameof(this.WorkCalendar), Resources.UseWorkCalendarActivity_WorkCalendar_IsNullError);

            this.Execute(optionID, this.WorkCalendar);
        }
    }
}
