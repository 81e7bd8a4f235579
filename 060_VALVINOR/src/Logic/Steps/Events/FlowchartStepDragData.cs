/*
 * Mutable record of one step's drag: local index, parent ID, position and child positions before
 * and after the move.
 */
using System.Numerics;

namespace VALVINOR.Logic.Steps.Events;

public sealed class FlowchartStepDragData
{
    public AbstractStep Step { get; set; }

    public int OldLocalIndex { get; set; }
    public int NewLocalIndex { get; set; }

    public string OldParentStepID { get; set; }
    public string NewParentStepID { get; set; }

    public Vector2 OldPosition { get; set; }
    public Vector2 NewPosition { get; set; }

    public Dictionary<string, Vector2> ChildStepsOldPositionMap { get; set; }
    public Dictionary<string, Vector2> ChildStepsNewPositionMap { get; set; }

    /// <summary>
    /// Compares the IDs as strings; two null IDs count as unchanged.
    /// </summary>
    public bool IsParentChanged => OldParentStepID != NewParentStepID;
}
