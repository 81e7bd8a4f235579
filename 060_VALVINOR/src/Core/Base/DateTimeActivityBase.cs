namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Base of the date and time activities; its assembly holds their icon.
    /// </summary>
    public abstract class DateTimeActivityBase : Activity
    {
    }
}
