using System.Drawing;
using Activities.Desktop.Core;

namespace Desktop.Core.Mouse;

public interface IMouseEmulator
{
    void MoveCursorTo(Point point);

    /// <summary>
    /// Clicks where the cursor is.
    /// </summary>
    void Click(MouseClickType clickType);
}
