/*
 * Builds a read-only table of project-wide figures for a UiPath project, then aggregates the
 * per-script results held in ScriptStats. The table holds name, description, schema version,
 * expression language, entry point, file and script counts, total steps and the translatable
 * share. Instances come only from Calculate, which runs the private constructor and so the whole
 * aggregation in one pass. Not-detected activities from every script are merged by name with their
 * counts summed, and not-detected types are reduced to one per class name.
 */
using System.Collections.ObjectModel;
using UIPathConverter.UIPathStructure;
using WWFConverter.Properties;
using WWFConverter.UIPathStat;

namespace UIPathConverter.UIPathStat
{
    [Obsolete]
    public class UIPathProjectStats
    {
        internal static UIPathProjectStats Calculate(UIPathProject project)
        {
            return new UIPathProjectStats(project);
        }

        public ReadOnlyDictionary<string, string> GeneralStats { get; private set; }
        public IReadOnlyList<UIPathScriptStats> ScriptStats { get; private set; }
        public List<NotDetectedType> NotDetectedTypes { get; private set; }
        public List<NotDetectedActivity> NotDetectedActivities { get; private set; } = new List<NotDetectedActivity>();

        private UIPathProjectStats(UIPathProject project) 
        {
            BuildGeneralStats(project);
        }

        private void BuildGeneralStats(UIPathProject project)
        {
            Dictionary<string, string> generalStats = new Dictionary<string, string>();

            generalStats[Resources.ProjectName] = project.Name;
            generalStats[Resources.Description] = project.Description;
            generalStats[Resources.SchemaVersion] = project.SchemaVersion;

            generalStats[Resources.ExpressionLanguage] = project.ExpressionLanguage.ToString();
            generalStats[Resources.EntryPoint] = project.EntryPoint;
            // Files are counted as project resources plus scripts, so 4 resources and 3 scripts
            // give "7".
            generalStats[Resources.CountFiles] = (project.Resources.Count + project.UIPathScripts.Count).ToString();
            generalStats[Resources.CountScripts] = project.UIPathScripts.Count.ToString();

            int countSteps = 0;
            int countStepsToTranslate = 0;

            foreach (var scriptStat in ScriptStats)
            {
                countSteps += scriptStat.StepsCount;
                countStepsToTranslate += scriptStat.StepsToTranslateCount;
            }

            generalStats[Resources.CountProjectSteps] = countSteps.ToString() ?? "";
            // The translatable share uses double division and is formatted by "P0" as a whole
            // percentage in the current culture. For example, 45 of 60 steps gives 0.75, shown as
            // about "75%" plus the FromProject text; with zero steps the result is 0/0, which is
            // NaN.
            generalStats[Resources.CanConvertation] = ((double)countStepsToTranslate / countSteps).ToString("P0") + " " + Resources.FromProject;

            List<NotDetectedActivity> allNotDetectedActivities = new List<NotDetectedActivity>();

            foreach (var scriptStats in ScriptStats)
            {
                allNotDetectedActivities.AddRange(scriptStats.NotDetectedActivities);
            }

            // Two scripts that report the same ActivityName with counts 3 and 2 merge into one
            // entry with count 5, and the list is ordered by count, largest first.
            NotDetectedActivities = allNotDetectedActivities
                .GroupBy(x => x.ActivityName)
                .Select(x => new NotDetectedActivity()
                {
                    ActivityName = x.Key,
                    Count = x.Sum(i => i.Count)
                })
                .OrderByDescending(x => x.Count)
                .ToList();

            NotDetectedTypes = new List<NotDetectedType>();
            foreach (var scriptStats in ScriptStats)
            {
                NotDetectedTypes.AddRange(scriptStats.NotDetectedTypes);
            }
            // DistinctBy keeps the first entry seen for each ClassName, in the order the scripts
            // are listed.
            NotDetectedTypes = NotDetectedTypes.DistinctBy(x => x.ClassName).ToList();

            GeneralStats = new ReadOnlyDictionary<string, string>(generalStats);
        }
    }
}
