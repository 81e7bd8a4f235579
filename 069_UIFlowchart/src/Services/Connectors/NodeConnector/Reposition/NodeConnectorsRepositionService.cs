using System.Numerics;
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Flowchart.Services.Connectors.NodeConnector.Reposition;

/// <summary>
/// Places a node connector at the middle of its side of the parent node (of the header when it is
/// attached to the header).
/// </summary>
internal sealed class NodeConnectorsRepositionService
{
    private readonly NodeConnectorViewModel _connector;

    private NodeConnectorsRepositionService(NodeConnectorViewModel connector, NodeSide side)
    {
        _connector = connector;
        NodeConnectorSide = side;
    }

    internal NodeSide NodeConnectorSide { get; }

    internal NodeConnectorOrientation NodeConnectorOrientation =>
        NodeConnectorSide is NodeSide.Left or NodeSide.Right ? NodeConnectorOrientation.Horizontal : NodeConnectorOrientation.Vertical;

    internal bool AttachToHeader { get; set; }

    internal static NodeConnectorsRepositionService CreateNew(NodeConnectorViewModel connector, NodeSide side) => new(connector, side);

    internal Vector2 GetPosition()
    {
        var node = _connector.ParentNode;
        var width = _connector.ParentNodeWidth;
        var height = _connector.ParentNodeHeight;

        return NodeConnectorSide switch
        {
            NodeSide.Left => new Vector2(node.X, node.Y + height / 2),
            NodeSide.Right => new Vector2(node.X + width, node.Y + height / 2),
            NodeSide.Top => new Vector2(node.X + width / 2, node.Y),
            _ => new Vector2(node.X + width / 2, node.Y + height),
        };
    }
}
