/*
 * Formats DateTime values for display. Times become zero-padded hours and minutes, so 9:05 gives
 * 09:05. Dates become the day number followed by a month name, which is looked up in localized
 * resources by month number 1 to 12.
 */
using Runner.Core.Localization;

namespace Runner.Core.Converters
{
    public class DateTimeConverter
    {
        public static string GetTimeAsText(DateTime dateTime)
        {
            return TimeToText(dateTime.TimeOfDay.Hours) + ":" + TimeToText(dateTime.TimeOfDay.Minutes);
        }

        public static string GetDate(DateTime dateTime)
        {
            return dateTime.Day.ToString() + " " + GetMonth(dateTime);
        }

        public static string GetMonth(DateTime dateTime)
        {
            return Resources.ResourceManager.GetString("DateTimeConverter_Month_" + dateTime.Month.ToString());
        }

        private static string TimeToText(int time)
        {
            return time.ToString("00");
        }
    }
}
