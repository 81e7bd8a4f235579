/*
 * Adds a Launches folder beside History inside the contact folder; subclasses call this first,
 * then set their own settings file.
 */
namespace Runner.Core.Contacts.Paths
{
    public class TaskContactPaths : ContactPathsBase
    {
        public string LaunchesFolder { get; protected set; }
        public string ProjectFolder { get; protected set; }

        public override void BuildPaths(string contactDisplayName)
        {
            base.BuildPaths(contactDisplayName);
            LaunchesFolder = PathBuilder.BuildLaunchesPath(ContactPath);
        }
    }
}
