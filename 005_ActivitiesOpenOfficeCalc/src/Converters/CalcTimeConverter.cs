/*
 * Rewrites a clock-time string such as "1:30 PM" or "14:05:09" into the duration-style text
 * "PT{hours}H{minutes}M{seconds}S", turning 12-hour AM/PM hours into 24-hour form. A single static
 * Try method does the parsing and reports failure through its return value rather than by
 * throwing.
 */
using System;
using System.Text;

namespace Activities.OpenOffice.Calc.Converters
{
    /// <summary>
    /// Converts a dotnet time string to a calc time string.
    /// </summary>
    public class CalcTimeConverter
    {
        private static readonly string ZeroString = "00";
        private static readonly int PMHours = 12;
        private static readonly int TwoTimePartsCount = 2;
        private static readonly int ThreeTimePartsCount = 3;

        public static bool TryConvertStringToCalcTime(string timeString, out string calcTimeValue)
        {
            try
            {
                if (!timeString.Contains(' '))
                {
                    if (timeString.Contains("AM") || timeString.Contains("PM"))
                    {
                        // IndexOf('M') - 1 is the position of the A or P, so "1:30PM" becomes
                        // "1:30 PM" and the split below yields the marker as its own part.
                        timeString = timeString.Insert(timeString.IndexOf('M') - 1, " ");
                    }
                }
                string[] parts = timeString.Split(new[] { ':', ' ' });
                StringBuilder calcString = new StringBuilder();
                if (parts.Length >= TwoTimePartsCount)
                {
                    // Because of short-circuiting, the hour is parsed as a number only when a
                    // trailing AM/PM marker is present: "1:30 PM" becomes hour 13, and "12:15 AM"
                    // becomes hour 0 in the next branch.
                    if (parts.Length >= ThreeTimePartsCount && parts[parts.Length - 1].Equals("PM") && Convert.ToInt32(parts[0]) < PMHours)
                    {
                        parts[0] = (Convert.ToInt32(parts[0]) + PMHours).ToString();
                    }
                    else if (parts.Length >= ThreeTimePartsCount && parts[parts.Length - 1].Equals("AM") && Convert.ToInt32(parts[0]) == PMHours)
                    {
                        parts[0] = "0";
                    }

                    calcString.Append("PT").Append(parts[0]).Append("H").Append(parts[1]).Append("M");
                }

                if (parts.Length >= ThreeTimePartsCount)
                {
                    // An AM/PM marker in third place means no seconds were given, so zero seconds
                    // are written: "1:30 PM" gives "PT13H30M00S".
                    if (parts[2].Equals("AM") || parts[2].Equals("PM"))
                    {
                        calcString.Append(ZeroString).Append("S");
                    }
                    else
                    {
                        calcString.Append(parts[2]).Append("S");
                    }
                }
                else
                {
                    calcString.Append(ZeroString).Append("S");
                }

                calcTimeValue = calcString.ToString();
            }
            catch
            {
                // Any failure, such as a null string or a non-numeric hour, returns false and
                // hands back the input, including any space inserted above.
                calcTimeValue = timeString;
                return false;
            }

            return true;
        }
    }
}
