/*
 * Contract for path sets whose contact folder comes from a display name.
 */
namespace Runner.Core.Contacts.Paths
{
    public interface IContactNamePaths : IContactPaths
    {
        void BuildPaths(string contactDisplayName);
    }
}
