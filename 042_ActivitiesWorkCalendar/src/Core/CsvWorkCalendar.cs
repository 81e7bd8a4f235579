/*
 * Loads non-working dates per year from a CSV file and answers working-day questions from them.
 * ReadNonWorkingDaysFromCsv fills a sorted year-to-dates map, and every query method reads that
 * map. Most queries throw the missing-data error if no year has been read or a needed year is
 * absent. CalendarData turns the map into a day-by-day table on first access and rebuilds it after
 * each CSV read.
 */
using System.Data;
using System.Globalization;
using System.Text;

using CsvHelper;
using CsvHelper.Configuration;

using Activities.WorkCalendar.Properties;

namespace Activities.WorkCalendar.Core
{
    public class CsvWorkCalendar : IWorkCalendar
    {
        #region Private fields

        private Lazy<DataTable> _calendarData;

        private readonly Encoding _csvEncoding = Encoding.UTF8;

        /// <summary>
        /// Keys are sorted, so First() and Last() give the earliest and latest loaded years. Each
        /// list holds only that year's non-working dates.
        /// </summary>
        private readonly SortedDictionary<int, List<DateTime>> _yearToNonWorkingDaysMap = new();

        #endregion

        #region Constructors

        public CsvWorkCalendar()
        {
            // The table is built on first access and cached until more rows are read from CSV.
            _calendarData = new Lazy<DataTable>(GetCalendarData);
        }

        #endregion

        #region IWorkCalendar members

        public DataTable CalendarData => _calendarData.Value;

        /// <summary>
        /// Reads calendar data from CSV file
        /// </summary>
        public void ReadNonWorkingDaysFromCsv(string fileName)
        {
            using var sr = new StreamReader(fileName, _csvEncoding);
            using var csv = new CsvReader(sr);

            // Replacing the Lazy drops any cached table, so the next CalendarData access includes
            // the rows read here.
            _calendarData = new Lazy<DataTable>(GetCalendarData);
            ConfigureCSV(csv);
            // Skips the first row, which is not parsed as data.
            csv.Read();

            while (csv.Read())
            {
                // Column 0 is the year and columns 1 to 12 are months. An unparsable year throws
                // FormatException.
                var year = int.Parse(csv.GetField<string>(0));

                var nonWorkingDays = new List<DateTime>();

                for (var month = 1; month <= 12; month++)
                {
                    // A month field is a comma list of day numbers. For example, "1,2,3*,+7" in
                    // January 2024 gives Jan 1, Jan 2 and Jan 7: "3*" is dropped and the "+" is
                    // stripped. An empty field or an invalid day throws.
                    var dates = csv
                        .GetField<string>(month)
                        .Split(",")
                        .Where(w => !w.Contains('*'))
                        .Select(s =>
                        {
                            s = s.Replace("+", string.Empty);

                            return new DateTime(year, month, int.Parse(s));
                        })
                        .ToArray();

                    nonWorkingDays.AddRange(dates);
                }

                // Add throws if the year is already in the map, including a year loaded by an
                // earlier call.
                _yearToNonWorkingDaysMap.Add(year, nonWorkingDays);
            }
        }

        private void ConfigureCSV(CsvReader csv)
        {
            csv.Configuration.Delimiter = ",";
            csv.Configuration.Encoding = _csvEncoding;
            csv.Configuration.MissingFieldFound = null;
            csv.Configuration.IgnoreQuotes = false;
        }

        private DataTable GetCalendarData()
        {
            var dataTable = new DataTable();
            // Called before Keys.First(), so an empty map raises the missing-data error rather
            // than InvalidOperationException.
            var nwds = GetAllNonWorkingDays();

            var columnHeader_Date = Resources.WorkCalendar_CalendarData_ColumnHeader_Date;
            var columnHeader_Weekday = Resources.WorkCalendar_CalendarData_ColumnHeader_Weekday;
            var columnHeader_Status = Resources.WorkCalendar_CalendarData_ColumnHeader_Status;

            dataTable.Columns.Add(columnHeader_Date);
            dataTable.Columns.Add(columnHeader_Weekday);
            dataTable.Columns.Add(columnHeader_Status);

            // Covers every day from Jan 1 of the first year to Dec 31 of the last year, including
            // any years between them that have no row.
            var startDate = new DateTime(_yearToNonWorkingDaysMap.Keys.First(), 1, 1);
            var endDate = new DateTime(_yearToNonWorkingDaysMap.Keys.Last(), 12, 31);

            for (var date = startDate; date <= endDate; date = date.AddDays(1))
            {
                var dataRow = dataTable.NewRow();

                dataRow[columnHeader_Date] = date.ToShortDateString();
                dataRow[columnHeader_Weekday] = DateTimeFormatInfo.CurrentInfo.GetAbbreviatedDayName(date.DayOfWeek);
                // A status of "1" marks a listed non-working date and "0" marks any other day.
                dataRow[columnHeader_Status] = nwds.Any(nwd => nwd == date) ? "1" : "0";

                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// CSV source data must be set in advance with ReadNonWorkingDaysFromCsv() method
        /// </summary>
        public List<DateTime> GetAllNonWorkingDays()
        {
            if (_yearToNonWorkingDaysMap.Keys.Count == 0)
            {
                throw new Exception(Resources.WorkCalendar_DataIsMissingError);
            }

            return _yearToNonWorkingDaysMap.SelectMany(kvp => kvp.Value).ToList();
        }

        /// <summary>
        /// CSV source data must be set in advance with ReadNonWorkingDaysFromCsv() method
        /// </summary>
        public List<DateTime> GetNonWorkingDays(DateTime startDate, DateTime endDate)
        {
            // Both endpoint years must be loaded, but years between them are not checked.
            if (_yearToNonWorkingDaysMap.Keys.Any(y => y == startDate.Year) &&
                _yearToNonWorkingDaysMap.Keys.Any(y => y == endDate.Year))
            {
                return GetAllNonWorkingDays()
                    .Where(nwd => nwd.Date >= startDate.Date && nwd.Date <= endDate.Date)
                    .ToList();
            }

            throw new Exception(Resources.WorkCalendar_DataIsMissingError);
        }

        /// <summary>
        /// CSV source data must be set in advance with ReadNonWorkingDaysFromCsv() method
        /// </summary>
        public List<DateTime> GetAllWorkingDays()
        {
            if (_yearToNonWorkingDaysMap.Keys.Count == 0)
            {
                throw new Exception(Resources.WorkCalendar_DataIsMissingError);
            }

            var startDate = new DateTime(_yearToNonWorkingDaysMap.Keys.First(), 1, 1);
            var endDate = new DateTime(_yearToNonWorkingDaysMap.Keys.Last(), 12, 31);

            return GetWorkingDays(startDate, endDate);
        }

        /// <summary>
        /// CSV source data must be set in advance with ReadNonWorkingDaysFromCsv() method
        /// </summary>
        public List<DateTime> GetWorkingDays(DateTime startDate, DateTime endDate)
        {
            // This is the same year check as in GetNonWorkingDays.
            if (_yearToNonWorkingDaysMap.Keys.All(y => y != startDate.Year) ||
                _yearToNonWorkingDaysMap.Keys.All(y => y != endDate.Year))
            {
                throw new Exception(Resources.WorkCalendar_DataIsMissingError);
            }

            var nwds = GetAllNonWorkingDays();
            var wds = new List<DateTime>();

            // The loop starts at midnight, so the end day is included even if endDate carries a
            // time. Days absent from the lists count as working, weekends included.
            for (var date = startDate.Date; date <= endDate; date = date.AddDays(1))
            {
                if (!nwds.Any(nwd => nwd.Date == date))
                {
                    wds.Add(date);
                }
            }

            return wds;
        }

        public bool IsTodayWorkDay()
        {
            return IsWorkDay(DateTime.Now);
        }

        public bool IsWorkDay(DateTime day)
        {
            // Only that year's list is searched, and the time of day is ignored.
            if (_yearToNonWorkingDaysMap.TryGetValue(day.Year, out var days))
            {
                return days.All(nwd => nwd.Date != day.Date);
            }

            throw new Exception(Resources.WorkCalendar_DataIsMissingError);
        }

        #endregion
    }

    public interface IWorkCalendar
    {
        #region IWorkCalendar members

        DataTable CalendarData { get; }

        void ReadNonWorkingDaysFromCsv(string fileName);

        List<DateTime> GetAllNonWorkingDays();

        List<DateTime> GetNonWorkingDays(DateTime startDate, DateTime endDate);

        List<DateTime> GetAllWorkingDays();

        List<DateTime> GetWorkingDays(DateTime startDate, DateTime endDate);

        bool IsTodayWorkDay();

        bool IsWorkDay(DateTime day);

        #endregion
    }
}
