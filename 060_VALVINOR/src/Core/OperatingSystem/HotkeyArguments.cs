using System.Collections.Generic;

namespace VALVINOR.Core.OperatingSystem
{
    /// <summary>
    /// A keyboard shortcut a property holds (Studio's hotkey reader fills it): the names of the keys pressed together, modifiers first.
    /// </summary>
    public class HotkeyArguments
    {
        public List<string> Keys { get; set; } = new();

        public override string ToString() => string.Join("+", Keys);
    }
}
