/*
 * Wraps a path-graph node as a canvas connector by copying its position and outgoing-edge count in
 * Reset, which the constructor also calls. AddToPosition then moves only this copy.
 */
using ReactiveUI.Fody.Helpers;
using Roy_T.AStar.Graphs;
using UI.Flowchart.ViewModels.Connectors;

namespace UI.Flowchart.ViewModels;

public sealed class PathGraphNodeViewModel : ConnectorViewModel
{
	[Reactive]
	public int ConnectionsCount { get; set; }

	internal PathGraphNodeViewModel(Node pathGraphNode, FlowchartViewModel flowchart)
		: base(flowchart)
	{
		Reset(pathGraphNode);
		ZIndex = 100;
	}

	internal override void AddToPosition(float xChange, float yChange)
	{
		CenterPosOnCanvas = new System.Numerics.Vector2(CenterPosOnCanvas.X + xChange, CenterPosOnCanvas.Y + yChange);
	}

	internal void Reset(Node pathGraphNode)
	{
		CenterPosOnCanvas = new System.Numerics.Vector2(pathGraphNode.Position.X, pathGraphNode.Position.Y);
		// Counts only outgoing edges, so incoming links do not add to this number.
		ConnectionsCount = pathGraphNode.Outgoing.Count;
	}
}
