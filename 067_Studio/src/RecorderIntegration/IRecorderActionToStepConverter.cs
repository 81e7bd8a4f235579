using System.Diagnostics.CodeAnalysis;
using EVVIVIO.Recorder.Actions;
using VALVINOR.Logic;

namespace Studio.RecorderIntegration
{
	/// <summary>Turns one recorded action into the step that repeats it; false when the action has no step.</summary>
	public interface IRecorderActionToStepConverter
	{
		bool TryConvert([NotNullWhen(true)] RecorderAction action, [NotNullWhen(true)] out AbstractStep step);
	}
}
