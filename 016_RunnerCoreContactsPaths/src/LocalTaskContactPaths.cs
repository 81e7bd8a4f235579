/*
 * Builds the task folders, including Launches, then sets the settings file to
 * LocalTaskContactSettings.json in the contact folder.
 */
namespace Runner.Core.Contacts.Paths
{
    public class LocalTaskContactPaths : TaskContactPaths
    {
        public override void BuildPaths(string contactDisplayName)
        {
            base.BuildPaths(contactDisplayName);
            ContactSettingsFilename = PathBuilder.BuildLocalTaskSettingsFilename(ContactPath);
        }
    }
}
