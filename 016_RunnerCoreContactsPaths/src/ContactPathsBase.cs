/*
 * Fills the contact folder and its History subfolder from a display name; subclasses call this
 * first, then derive their settings file from ContactPath.
 */
namespace Runner.Core.Contacts.Paths
{
    public class ContactPathsBase : IContactNamePaths
    {
        public virtual string ContactPath { get; set; }
        public string ContactSettingsFilename { get; set; }
        public string HistoryFolder { get; set; }

        public virtual void BuildPaths(string contactDisplayName)
        {
            ContactPath = PathBuilder.BuildContactPath(contactDisplayName);
            HistoryFolder = PathBuilder.BuildHistoryPath(ContactPath);
        }
    }
}
