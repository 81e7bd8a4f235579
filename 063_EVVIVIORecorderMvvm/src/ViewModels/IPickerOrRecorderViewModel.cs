/*
 * Contract for view models exposing a single parameterless reactive command named CompleteCommand.
 */
using OneOf;
using System.Reactive;
using ReactiveUI;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public interface IPickerOrRecorderViewModel
{
	ReactiveCommand<Unit, Unit> CompleteCommand { get; }
}
