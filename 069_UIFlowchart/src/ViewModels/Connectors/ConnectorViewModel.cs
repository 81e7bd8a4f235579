/*
 * Base for all connectors: its bounds are a fixed 32-unit square centered on CenterPosOnCanvas.
 * AddToPosition moves the center by an offset, but only while some node is being dragged.
 */
using ReactiveUI.Fody.Helpers;

using System.Numerics;

using UI.Flowchart.Enums;
using UI.Flowchart.Models;

namespace UI.Flowchart.ViewModels.Connectors;

public abstract class ConnectorViewModel : FlowchartItemViewModel
{
    private const float DefaultConnectorDiameter = 32;

    protected ConnectorViewModel(FlowchartViewModel flowchart)
        : base(flowchart)
    {
    }

    [Reactive]
    public virtual NodeSide Side { get; private protected set; }

    public Vector2 CenterPosOnCanvas { get; private protected set; }

    internal override void AddToPosition(float xChange, float yChange)
    {
        // Offsets outside a node drag are ignored; at other times subclasses set the center
        // themselves.
        if (!_flowchart.IsAnyNodeDragging)
        {
            return;
        }

        RectangleBounds preBoundsCopy = GetBounds();
        CenterPosOnCanvas = new(CenterPosOnCanvas.X + xChange, CenterPosOnCanvas.Y + yChange);
        RectangleBounds postBoundsCopy = GetBounds();

        RaiseBoundsChanged(new BoundsChangedEventArgs(preBoundsCopy, postBoundsCopy));
    }

    /// <summary>
    /// For a center at (100, 50) this gives a box at (84, 34) sized 32 by 32.
    /// </summary>
    internal override RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0)
        => new(CenterPosOnCanvas.X - DefaultConnectorDiameter / 2, CenterPosOnCanvas.Y - DefaultConnectorDiameter / 2, DefaultConnectorDiameter, DefaultConnectorDiameter);
}
