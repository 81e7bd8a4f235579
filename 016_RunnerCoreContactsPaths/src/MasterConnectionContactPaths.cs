/*
 * Builds the contact and History folders, then sets the settings file to
 * MasterConnectionContactSettings.json inside the contact folder.
 */
namespace Runner.Core.Contacts.Paths
{
    public class MasterConnectionContactPaths : ContactPathsBase
    {
        public override void BuildPaths(string contactDisplayName)
        {
            base.BuildPaths(contactDisplayName);
            ContactSettingsFilename = PathBuilder.BuildMasterConnectionSettingsFilename(ContactPath);
        }
    }
}
