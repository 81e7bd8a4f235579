/*
 * Builds the contact and History folders, then sets the settings file to
 * RunnerContactSettings.json; ContactSettings exposes that bare file name statically, with no
 * instance needed.
 */
namespace Runner.Core.Contacts.Paths
{
    public class RunnerContactPaths : ContactPathsBase
    {
        public static string ContactSettings
        {
            get { return PathBuilder.RunnerSettingsFilename; }
        }

        public override void BuildPaths(string contactDisplayName)
        {
            base.BuildPaths(contactDisplayName);
            ContactSettingsFilename = PathBuilder.BuildRunnerSettingsFilename(ContactPath);
        }
    }
}
