using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using VALVINOR.Logic.Steps.Events;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Models;

/// <summary>
/// Where a dragged node's step was before and after a drag: parent, index, position, and the
/// positions of its nested child steps.
/// </summary>
internal sealed class FlowchartNodeDragActionData
{
    private readonly FlowchartStepDragData _data;

    internal FlowchartNodeDragActionData(NodeViewModel node)
    {
        Node = node;
        _data = new FlowchartStepDragData { Step = node.Step };
    }

    internal NodeViewModel Node { get; }

    internal Vector2 OldPosition => _data.OldPosition;

    internal Vector2 NewPosition => _data.NewPosition;

    internal bool IsParentChanged => _data.IsParentChanged;

    internal void SetCurrentStepDataAsOld()
    {
        _data.OldLocalIndex = Node.Step?.Index ?? -1;
        _data.OldParentStepID = Node.Step?.Parent?.Id;
        _data.OldPosition = new Vector2(Node.X, Node.Y);
        _data.ChildStepsOldPositionMap = GetChildPositions();
    }

    internal void SetCurrentStepDataAsNew()
    {
        _data.NewLocalIndex = Node.Step?.Index ?? -1;
        _data.NewParentStepID = Node.Step?.Parent?.Id;
        _data.NewPosition = new Vector2(Node.X, Node.Y);
        _data.ChildStepsNewPositionMap = GetChildPositions();
    }

    internal FlowchartStepDragData ToStepDragData() => _data;

    private Dictionary<string, Vector2> GetChildPositions() =>
        (Node as ContainerNodeViewModel)?.NestedChildNodes
            .Where(n => n.Step is not null)
            .GroupBy(n => n.Step.Id)
            .ToDictionary(g => g.Key, g => new Vector2(g.First().X, g.First().Y))
        ?? new Dictionary<string, Vector2>();
}
