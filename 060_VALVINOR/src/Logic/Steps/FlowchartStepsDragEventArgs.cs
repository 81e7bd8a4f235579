/*
 * Event arguments for dragging several flowchart steps, with per-step drag data and the dragged
 * steps.
 */
using VALVINOR.Logic.Steps.Events;

namespace VALVINOR.Logic.Steps;

public class FlowchartStepsDragEventArgs : StepManipulationEventArgs
{
    private readonly AbstractStep[] _steps;

    public FlowchartStepsDragEventArgs(IEnumerable<FlowchartStepDragData> stepsDragData)
    {
        // The step list is taken once, in drag data order, when the event is built.
        _steps = stepsDragData.Select(x => x.Step).ToArray();

        StepsDragData = stepsDragData;
    }

    public IEnumerable<FlowchartStepDragData> StepsDragData { get; }

    public override StepManipulationType ManipulationType => StepManipulationType.FlowchartStepsDragged;

    public override AbstractStep[] Steps => _steps;
}
