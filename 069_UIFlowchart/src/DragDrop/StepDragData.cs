using System.Collections.Generic;
using System.Numerics;
using VALVINOR.Logic;

namespace UI.DragDrop;

/// <summary>
/// Steps dragged onto the flowchart, and where on the canvas they were dropped.
/// </summary>
public class StepDragData
{
    public StepDragData(IEnumerable<AbstractStep> steps) => Steps = steps;

    public IEnumerable<AbstractStep> Steps { get; }

    public Vector2? DropPositionOnFlowchart { get; set; }
}
