using Desktop.Core.Keyboard;

namespace Activities.Desktop.Enums
{
    public enum ScrollDirection
    {
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// ClickablePoint with 50/50 offsets clicks the element's own clickable point; otherwise the offsets are
    /// percentages of the bounding rectangle.
    /// </summary>
    public enum CoordinateType
    {
        ClickablePoint,
        BoundingRectangle
    }

    /// <summary>
    /// A key held during a click; the values are the emulator's key codes.
    /// </summary>
    public enum KeyToPress : ushort
    {
        None = 0,
        Control = EmulatedKeyCode.CONTROL
    }

    public enum MouseButtonType
    {
        LEFT,
        RIGHT
    }
}
