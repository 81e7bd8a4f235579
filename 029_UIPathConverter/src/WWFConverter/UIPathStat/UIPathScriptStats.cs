namespace WWFConverter.UIPathStat
{
    /// <summary>
    /// Step counts and unrecognised activities and types of one script.
    /// </summary>
    [Obsolete]
    public class UIPathScriptStats
    {
        public int StepsCount { get; set; }

        public int StepsToTranslateCount { get; set; }

        public List<NotDetectedActivity> NotDetectedActivities { get; set; } = new List<NotDetectedActivity>();

        public List<NotDetectedType> NotDetectedTypes { get; set; } = new List<NotDetectedType>();
    }
}
