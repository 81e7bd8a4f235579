/*
 * The three writable path properties shared by all contact path sets.
 */
namespace Runner.Core.Contacts.Paths
{
    public interface IContactPaths
    {
        string ContactPath { get; set; }
        string ContactSettingsFilename { get; set; }
        string HistoryFolder { get; set; }
    }
}
