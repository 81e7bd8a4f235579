using Runner.Core.Contacts.Runner;
using Runner.Core.Util;

namespace Runner.Core.ViewModels.Contacts.Runner
{
    /// <summary>
    /// The Runner's own chat entry; it always sorts first.
    /// </summary>
    public class RunnerContactViewModel : ContactViewModel
    {
        public RunnerContactViewModel(RunnerContact model) : base(model)
        {
            CreateDateTimeObservable();
        }

        public SortPriority SortPriority => SortPriority.AlwaysFirst;
    }
}
