using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Visual;

namespace Runner.Core.Contacts.Runner
{
    /// <summary>
    /// The Runner's own system contact.
    /// </summary>
    public class RunnerContact : ContactBase
    {
        public RunnerContact()
        {
            HistoryLoadingInfo = new HistoryLoadingInfo();
            Paths = new RunnerContactPaths();
            // Named from the start: its folder (and settings file) is found by the name.
            DisplayStyle = new DisplayStyle { DisplayName = ContactHelper.runnerName };
        }
    }
}
