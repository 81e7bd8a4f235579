using Desktop.Core.Services;

namespace Desktop.Core.Keyboard;

/// <summary>
/// The keyboard of an X session, through xdotool.
/// </summary>
public sealed class XdoKeyboardEmulator : IKeyboardEmulator
{
    private readonly IXdo _xdo;

    public XdoKeyboardEmulator(IXdo xdo) => _xdo = xdo;

    public void HoldKey(EmulatedKeyCode key) => _xdo.Run("keydown", KeySym(key));

    public void ReleaseKey(EmulatedKeyCode key) => _xdo.Run("keyup", KeySym(key));

    public void SendInput(string text) => _xdo.Run("type", "--", text);

    /// <summary>
    /// The X keysym name of a key; keys without one (NONE included) cannot be pressed.
    /// </summary>
    private static string KeySym(EmulatedKeyCode key) => key switch
    {
        EmulatedKeyCode.KEY_RETURN => "Return",
        EmulatedKeyCode.CONTROL => "Control_L",
        EmulatedKeyCode.ESCAPE => "Escape",
        EmulatedKeyCode.DELETE_KEY => "Delete",
        EmulatedKeyCode.KEY_A => "a",
        EmulatedKeyCode.RCONTROL => "Control_R",
        _ => throw new ArgumentOutOfRangeException(nameof(key), key, null)
    };
}
