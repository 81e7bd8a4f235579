using UIPathConverter.UIPathStructure;
using WWFConverter.EVVIVIO_Converter.ActivityConverters;
using WWFConverter.UIPathStat;

namespace WWFConverter.UIPathParser.ParsingResult
{
    /// <summary>
    /// What a parse found, with the statistics shown before converting.
    /// </summary>
    public abstract class AbstractParsingResult
    {
        protected AbstractParsingResult(UIPathParsingSettings settings)
        {
            Settings = settings;
        }

        public abstract ParsingType Type { get; }

        public UIPathParsingSettings Settings { get; }

        /// <summary>
        /// General project figures; empty for a single script.
        /// </summary>
        public IReadOnlyDictionary<string, string> ProjectInformation { get; protected set; } = new Dictionary<string, string>();

        public List<IReadOnlyDictionary<string, string>> ScriptsInformation { get; private set; } = new List<IReadOnlyDictionary<string, string>>();

        public List<NotDetectedActivity> NotDetectedActivities { get; private set; } = new List<NotDetectedActivity>();

        /// <summary>
        /// One entry per unresolved XAML type name; the Type picked for it replaces the type on
        /// conversion.
        /// </summary>
        public List<NotDetectedType> NotDetectedTypes { get; private set; } = new List<NotDetectedType>();

        /// <summary>
        /// Every script argument and variable read, filled while parsing.
        /// </summary>
        internal List<UIPathArgument> AllArguments { get; } = new List<UIPathArgument>();

        /// <summary>
        /// Fills the per-script statistics and the lists of unrecognised activities and types.
        /// </summary>
        protected void CalculateStats(IEnumerable<UIPathScript> scripts)
        {
            var addCommentStep = Settings.AddCommentStep;
            ScriptsInformation = scripts.Select(s => s.GetStats(addCommentStep)).ToList();

            NotDetectedActivities = scripts
                .SelectMany(s => s.GetAllSteps(addCommentStep))
                .OfType<UIPathActivity>()
                .Where(a => a.InnerActivities.Count == 0 && !ActivityConverter.AvailableConverters.Any(c => c.UIPathKeyword == a.Name))
                .GroupBy(a => a.Name)
                .Select(g => new NotDetectedActivity { ActivityName = g.Key, Count = g.Count() })
                .OrderByDescending(x => x.Count)
                .ToList();

            NotDetectedTypes = AllArguments
                .Where(a => !a.IsTypeDetected)
                .Select(a => a.XAMLTypeName)
                .Distinct()
                .Select(name => new NotDetectedType { ClassName = name })
                .ToList();
        }
    }
}
