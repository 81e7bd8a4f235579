namespace WWFConverter.UIPathStat
{
    /// <summary>
    /// An activity name no converter knows, with how often it occurs.
    /// </summary>
    public class NotDetectedActivity
    {
        public string ActivityName { get; set; }

        public int Count { get; set; }
    }
}
