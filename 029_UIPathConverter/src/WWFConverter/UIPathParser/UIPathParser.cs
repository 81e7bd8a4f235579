using WWFConverter.Properties;
using WWFConverter.UIPathParser.ParsingResult;
using WWFConverter.UIPathParser.ParsingResult.Impl;

namespace WWFConverter.UIPathParser
{
    /// <summary>
    /// Reads a project (its folder or project.json) or a single .xaml workflow.
    /// </summary>
    public static class UIPathParser
    {
        public static async Task<AbstractParsingResult> ParseFromFileAsync(string path, UIPathParsingSettings settings)
        {
            // A folder is read through the descriptor it should hold.
            if (Directory.Exists(path))
                path = Path.Combine(path, "project.json");

            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".json":
                    var projectResult = new ProjectParsingResult(settings);
                    await projectResult.ParseAsync(path);
                    return projectResult;
                case ".xaml":
                    var scriptResult = new ScriptParsingResult(settings);
                    await scriptResult.ParseAsync(path);
                    return scriptResult;
                default:
                    throw new NotSupportedException(string.Format(Resources.UIPathParser_UnsupportedFile, path));
            }
        }
    }
}
