using OneOf;
using VALVINOR.Recorder;

namespace EVVIVIO.Recorder.Actions.Listeners;

/// <summary>
/// Records the user's actions in one mode until disposed; a failure arrives as a value so the stream goes on.
/// </summary>
public interface IActionListener : IDisposable
{
	IObservable<OneOf<RecorderAction, Exception>> Actions { get; }
}

/// <summary>
/// Gives a new action listener for a mode.
/// </summary>
public interface IActionListenerFactory
{
	IEnumerable<RecorderOrPickerMode> GetRegisteredModes();

	IActionListener Create(RecorderOrPickerMode mode);
}
