/*
 * Event arguments for resizing a single flowchart step, carrying the step and its width and height
 * before and after. Each of the four sizes may be null.
 */
namespace VALVINOR.Logic.Steps;

public class FlowchartStepSizeChangedEventArgs : StepManipulationEventArgs
{
    private readonly AbstractStep _involvedStep;

    public FlowchartStepSizeChangedEventArgs(
        AbstractStep involvedStep,
        float? oldWidth,
        float? oldHeight,
        float? newWidth,
        float? newHeight)
    {
        _involvedStep = involvedStep;
        OldWidth = oldWidth;
        OldHeight = oldHeight;
        NewWidth = newWidth;
        NewHeight = newHeight;
    }

    public override StepManipulationType ManipulationType => StepManipulationType.FlowchartStepSizeChanged;
    /// <summary>
    /// Builds a new one-element array on every read, holding only the resized step.
    /// </summary>
    public override AbstractStep[] Steps => new[] { _involvedStep };
    public AbstractStep InvolvedStep => _involvedStep;

    public float? OldWidth { get; private set; }
    public float? OldHeight { get; private set; }

    public float? NewWidth { get; private set; }
    public float? NewHeight { get; private set; }
}
