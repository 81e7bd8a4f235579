/*
 * Builds the shared contact folders, then points the settings file at CustomContactSettings.json
 * inside that folder.
 */
namespace Runner.Core.Contacts.Paths
{
    public class CustomContactPaths : ContactPathsBase
    {
        public override void BuildPaths(string uniqueObjectName)
        {
            base.BuildPaths(uniqueObjectName);
            ContactSettingsFilename = PathBuilder.BuildCustomContactSettingsFilename(ContactPath);
        }
    }
}
