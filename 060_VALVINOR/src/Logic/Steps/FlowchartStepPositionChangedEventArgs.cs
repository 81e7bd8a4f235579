/*
 * Event arguments for moving a single flowchart step, holding its old and new position, either of
 * which may be absent.
 */
using System.Numerics;

namespace VALVINOR.Logic.Steps;

public class FlowchartStepPositionChangedEventArgs : StepManipulationEventArgs
{
    private readonly AbstractStep _involvedStep;

    public FlowchartStepPositionChangedEventArgs(
        AbstractStep involvedStep,
        Vector2? oldPosition,
        Vector2? newPosition)
    {
        _involvedStep = involvedStep;
        OldPosition = oldPosition;
        NewPosition = newPosition;
    }

    public override StepManipulationType ManipulationType => StepManipulationType.FlowchartStepPositionChanged;
    /// <summary>
    /// Builds a new one-element array on every read, so callers can change it without touching this
    /// event.
    /// </summary>
    public override AbstractStep[] Steps => new[] { _involvedStep };
    public AbstractStep InvolvedStep => _involvedStep;

    public Vector2? OldPosition { get; private set; }
    public Vector2? NewPosition { get; private set; }
}
