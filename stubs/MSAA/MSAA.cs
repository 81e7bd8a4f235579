// Stands in for the MSAA wrapper (MSAAElement over IAccessible, Win32MSAA over oleacc/user32, the MSAA roles).
// Off Windows there are no accessible objects: the desktop window's object holds one client of the same
// name, as MSAA shows it, and no application windows.
using System.Drawing;

namespace Activities.Desktop.Core
{
    /// <summary>
    /// MSAA roles (ROLE_SYSTEM_*), with their oleacc values.
    /// </summary>
    public enum AccessibleUIItemType
    {
        Window = 0x09,
        Client = 0x0A,
        Text = 0x29,
        PushButton = 0x2B,
        ComboBox = 0x2E,
        List = 0x21,
        EditableText = 0x2A
    }

    /// <summary>
    /// The accessible object a handle or a point gives: a role, a name and its children.
    /// </summary>
    public sealed class AccessibleObject
    {
        internal AccessibleObject(string name, AccessibleUIItemType role, params AccessibleObject[] children)
        {
            Name = name;
            Role = role;
            Children = children;
        }

        internal string Name { get; }

        internal AccessibleUIItemType Role { get; }

        internal AccessibleObject[] Children { get; }
    }

    public static class Win32MSAA
    {
        public static IntPtr GetDesktopWindow() => IntPtr.Zero;

        public static AccessibleObject GetAccessibleObjectFromHandle(IntPtr hWnd)
            => hWnd == GetDesktopWindow()
                ? new AccessibleObject("Desktop", AccessibleUIItemType.Window, new AccessibleObject("Desktop", AccessibleUIItemType.Client))
                : throw new InvalidOperationException($"There is no window with handle {hWnd}.");

        public static void AccessibleObjectFromPoint(Point point, out AccessibleObject accessible, out object childId)
        {
            accessible = GetAccessibleObjectFromHandle(GetDesktopWindow());
            childId = 0;
        }
    }

    public class MSAAElement
    {
        private readonly AccessibleObject _accessible;
        private List<MSAAElement> _children;

        public MSAAElement(AccessibleObject accessible) => _accessible = accessible;

        public string Name => _accessible.Name;

        /// <summary>
        /// The name as the object gives it (Name may be shortened for paths).
        /// </summary>
        public string RealName => _accessible.Name;

        public string Text => null;

        public AccessibleUIItemType ControlType => _accessible.Role;

        public MSAAElement Parent { get; set; }

        public List<MSAAElement> Children => _children ??= _accessible.Children.Select(child => new MSAAElement(child) { Parent = this }).ToList();

        public IntPtr NativeWindowHandle => IntPtr.Zero;

        /// <summary>
        /// Nothing is laid out on a screen here.
        /// </summary>
        public Rectangle BoundingRectangle => Rectangle.Empty;

        public bool IsOffscreen => BoundingRectangle.IsEmpty;

        public bool IsEnabled => true;

        public bool IsFocusable => false;

        public bool IsSelected => false;

        public bool TryGetClickablePoint(out Point point)
        {
            point = new Point(BoundingRectangle.X + BoundingRectangle.Width / 2, BoundingRectangle.Y + BoundingRectangle.Height / 2);
            return !BoundingRectangle.IsEmpty;
        }

        public Point GetClickablePoint() => TryGetClickablePoint(out var point) ? point : throw new InvalidOperationException("The element has no clickable point.");

        public bool TrySetFocus() => IsFocusable;

        /// <summary>
        /// The default action; false when the object has none.
        /// </summary>
        public bool Invoke() => false;

        public void LeftClick() => throw new InvalidOperationException("The element has no clickable point.");

        /// <summary>
        /// Sets the object's value (accValue); false when it takes none.
        /// </summary>
        public bool TrySetValue(string value) => false;

        public void DrawHighlight(int milliseconds) { }

        public void HorizontalScroll(double percent) { }

        public void VerticalScroll(double percent) { }

        /// <summary>
        /// /Role[@Name='..'] steps from the top object down to this one.
        /// </summary>
        public string GetXPathToElement()
            => (Parent?.GetXPathToElement() ?? string.Empty) + $"/{ControlType}[@Name='{Name}']";
    }
}
