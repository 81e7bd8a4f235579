using ReactiveUI;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

/// <summary>
/// Base of the recorder view models: their WhenActivated blocks run while a view (or an owner) activates them.
/// </summary>
public abstract class ActivatableViewModel : ReactiveObject, IActivatableViewModel
{
	public ViewModelActivator Activator { get; } = new();
}
