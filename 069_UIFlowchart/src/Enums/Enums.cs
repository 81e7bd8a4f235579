namespace UI.Flowchart.Enums;

public enum NodeSide
{
    Top,
    Bottom,
    Left,
    Right,
}

public enum NodeConnectorOrientation
{
    Horizontal,
    Vertical,
}

/// <summary>
/// Arrows report a user's drag as Connected/Disconnected; script modifiers read Attached/Detached,
/// so the pairs share values.
/// </summary>
public enum ConnectionAction
{
    Attached,
    Detached,
    Connected = Attached,
    Disconnected = Detached,
}

public enum NodeAction
{
    PropertyChanged,
    BoundsChanged,
}

public enum ArrowConnectorAction
{
    Attached,
    Detached,
    PropertyChanged,
}

public enum ChildCollectionChangedAction
{
    Added,
    Removed,
}

public enum NodeDragState
{
    None,
    RegularDrag,
    MultiSelectDrag,
    DragOverContainer,
}
