namespace Desktop.Core.Keyboard;

public interface IKeyboardEmulator
{
    /// <summary>
    /// Presses the key and leaves it down.
    /// </summary>
    void HoldKey(EmulatedKeyCode key);

    void ReleaseKey(EmulatedKeyCode key);

    /// <summary>
    /// Types <paramref name="text"/> into the focused window.
    /// </summary>
    void SendInput(string text);
}
