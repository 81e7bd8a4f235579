using UIPathConverter.UIPathStructure;
using WWFConverter.EVVIVIO_Converter.ActivityConverters;
using WWFConverter.Properties;

namespace WWFConverter.UIPathParser.ParsingResult.Impl
{
    public class ProjectParsingResult : AbstractParsingResult
    {
        internal ProjectParsingResult(UIPathParsingSettings settings) : base(settings)
        {
        }

        public override ParsingType Type => ParsingType.Project;

        public string ProjectName => UIPathProject?.Name;

        internal UIPathProject UIPathProject { get; private set; }

        internal async Task ParseAsync(string path)
        {
            UIPathProject = await UIPathProject.ParseAsync(path, this);
            CalculateStats(UIPathProject.UIPathScripts);

            var steps = UIPathProject.UIPathScripts.SelectMany(s => s.GetAllSteps(Settings.AddCommentStep)).ToList();
            var convertible = steps.Count(s => s is not UIPathActivity activity || ActivityConverter.AvailableConverters.Any(c => c.UIPathKeyword == activity.Name));
            ProjectInformation = new Dictionary<string, string>
            {
                [Resources.ProjectName] = UIPathProject.Name,
                [Resources.Description] = UIPathProject.Description,
                [Resources.SchemaVersion] = UIPathProject.SchemaVersion,
                [Resources.ExpressionLanguage] = UIPathProject.ExpressionLanguage.ToString(),
                [Resources.EntryPoint] = UIPathProject.EntryPoint,
                [Resources.CountFiles] = (UIPathProject.Resources.Count + UIPathProject.UIPathScripts.Count).ToString(),
                [Resources.CountScripts] = UIPathProject.UIPathScripts.Count.ToString(),
                [Resources.CountProjectSteps] = steps.Count.ToString(),
                [Resources.CanConvertation] = ((double)convertible / steps.Count).ToString("P0") + " " + Resources.FromProject
            };
        }
    }
}
