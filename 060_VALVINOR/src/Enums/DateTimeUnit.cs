/*
 * Seven date and time units, ordered from Year down to Millisecond.
 */
namespace VALVINOR.Enums
{
    public enum DateTimeUnit
    {
        Year,

        Month,

        Day,

        Hour,

        Minute,

        Second,

        Millisecond
    }
}
