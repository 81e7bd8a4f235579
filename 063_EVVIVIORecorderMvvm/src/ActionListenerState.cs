/*
 * Two-state internal enum; Inactive is the zero value, so it is the default.
 */
namespace EVVIVIO.Recorder.Mvvm;

internal enum ActionListenerState
{
	Inactive, Active,
}
