/*
 * Reuses the task folder setup, including Launches, then sets the settings file to
 * MasterTaskContactSettings.json in the contact folder.
 */
namespace Runner.Core.Contacts.Paths
{
    public class MasterTaskContactPaths : TaskContactPaths
    {
        public override void BuildPaths(string contactDisplayName)
        {
            base.BuildPaths(contactDisplayName);
            ContactSettingsFilename = PathBuilder.BuildMasterTaskSettingsFilename(ContactPath);
        }
    }
}
