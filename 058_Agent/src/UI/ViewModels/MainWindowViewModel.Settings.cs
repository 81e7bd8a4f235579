using System.Reactive;
using System.Reactive.Linq;
using Agent.Settings;
using ReactiveUI;

namespace Agent.UI.ViewModels;

public partial class MainWindowViewModel
{
	/// <summary>
	/// Saves the user settings off the UI thread; AgentSettings swallows write failures.
	/// </summary>
	private IObservable<Unit> PersistSettings() =>
		Observable.Start(() => AgentSettings.SaveUserSettings(UserSettings), RxApp.TaskpoolScheduler);
}
