// Kept here so the recorder builds without the desktop parts (050, Desktop.Core); one set of names
// for every caller.
namespace Desktop.Core.Keyboard
{
    /// <summary>
    /// Keys the emulators press and the hooks report, valued as Windows virtual-key codes.
    /// NONE is a key the hook does not map.
    /// </summary>
    public enum EmulatedKeyCode : ushort
    {
        NONE = 0,
        KEY_RETURN = 0x0D,
        CONTROL = 0x11,
        ESCAPE = 0x1B,
        DELETE_KEY = 0x2E,
        KEY_A = 0x41,
        RCONTROL = 0xA3
    }
}

namespace Activities.Desktop.Core
{
    /// <summary>
    /// Numbered member for member like 052's MouseClickType (Left, Right, Double, Middle, LeftDown, LeftUp),
    /// which is cast to this one.
    /// </summary>
    public enum MouseClickType
    {
        LeftClick,
        RightClick,
        DoubleClick,
        MiddleClick,
        MouseDown,
        MouseUp
    }
}
