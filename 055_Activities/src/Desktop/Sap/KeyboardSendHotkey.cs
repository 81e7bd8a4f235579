using Desktop.Core.Keyboard;
using Splat;

namespace Activities.Desktop.SAP
{
    /// <summary>
    /// Presses and releases one key through the registered keyboard emulator (Logon confirms the SAP logon pad with it).
    /// </summary>
    internal sealed class KeyboardSendHotkey
    {
        public EmulatedKeyCode Key { get; set; }

        public void Execute(int? optionID)
        {
            var keyboard = Locator.Current.GetService<IKeyboardEmulator>()
                ?? throw new InvalidOperationException($"Service of type {typeof(IKeyboardEmulator)} is not registered.");
            keyboard.HoldKey(Key);
            keyboard.ReleaseKey(Key);
        }
    }
}
