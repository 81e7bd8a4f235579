// Stands in for FlaUI.Core (AutomationElement, its properties and patterns, ComboBox) and FlaUI.UIA3 (UIA3Automation).
// UI Automation is a Windows COM service: here the desktop is the only element and it has no children, so every
// search finds nothing. The pointer and the screen go to the X11 back ends (see Input.cs, Capturing.cs).
using System.Drawing;
using FlaUI.Core.Capturing;
using FlaUI.Core.Definitions;
using FlaUI.Core.Exceptions;
using FlaUI.Core.Input;
using FlaUI.Core.Patterns;
using Images.Core;
using Splat;

namespace FlaUI.Core.AutomationElements
{
    public class AutomationElement
    {
        internal AutomationElement(string name, ControlType controlType, Rectangle boundingRectangle, AutomationElement parent = null)
        {
            Name = name;
            ControlType = controlType;
            BoundingRectangle = boundingRectangle;
            Parent = parent;
        }

        public string Name { get; }

        public ControlType ControlType { get; }

        public Rectangle BoundingRectangle { get; }

        public AutomationElement Parent { get; }

        public bool IsEnabled => true;

        public bool IsOffscreen => BoundingRectangle.IsEmpty;

        public AutomationElementProperties Properties { get; } = new();

        public AutomationElementPatterns Patterns { get; } = new();

        public AutomationElement[] FindAllChildren() => Array.Empty<AutomationElement>();

        /// <summary>
        /// No element here matches a path: the tree holds the desktop alone.
        /// </summary>
        public AutomationElement FindFirstByXPath(string xPath) => null;

        public AutomationElement[] FindAllByXPath(string xPath) => Array.Empty<AutomationElement>();

        public bool TryGetClickablePoint(out Point point)
        {
            point = BoundingRectangle.IsEmpty ? Point.Empty : new Point(BoundingRectangle.X + BoundingRectangle.Width / 2, BoundingRectangle.Y + BoundingRectangle.Height / 2);
            return !BoundingRectangle.IsEmpty;
        }

        public Point GetClickablePoint() => TryGetClickablePoint(out var point) ? point : throw new NoClickablePointException();

        public void Click(bool moveMouse = false) => Mouse.LeftClick(GetClickablePoint());

        public void RightClick(bool moveMouse = false) => Mouse.RightClick(GetClickablePoint());

        public void DoubleClick(bool moveMouse = false) => Mouse.LeftDoubleClick(GetClickablePoint());

        /// <summary>
        /// Nothing takes the keyboard focus without a window system's focus service.
        /// </summary>
        public void Focus() { }

        public void FocusNative() { }

        /// <summary>
        /// No overlay can be drawn here: the element is returned as it is.
        /// </summary>
        public AutomationElement DrawHighlight(bool blocking, Color color, TimeSpan? duration) => this;

        public ComboBox AsComboBox() => new(this);
    }

    public class ComboBox
    {
        internal ComboBox(AutomationElement element) => Element = element;

        internal AutomationElement Element { get; }

        public ComboBoxItem[] Items => Array.Empty<ComboBoxItem>();

        public bool IsEditable => Element.Patterns.Value.IsSupported;

        public string EditableText
        {
            get => Element.Patterns.Value.Pattern.Value;
            set => Element.Patterns.Value.Pattern.SetValue(value);
        }

        public void Expand() { }

        public void Collapse() { }
    }

    public class ComboBoxItem
    {
        public string Text { get; init; }

        public void Select() { }
    }

    public class AutomationProperty<T>
    {
        private readonly bool _supported;
        private readonly T _value;

        internal AutomationProperty(bool supported, T value = default)
        {
            _supported = supported;
            _value = value;
        }

        public bool IsSupported => _supported;

        public T Value => _supported ? _value : throw new PropertyNotSupportedException();

        public T ValueOrDefault => _supported ? _value : default;

        public bool TryGetValue(out T value)
        {
            value = ValueOrDefault;
            return _supported;
        }
    }

    public class AutomationElementProperties
    {
        public AutomationProperty<IntPtr> NativeWindowHandle { get; } = new(false);

        public AutomationProperty<int> ProcessId { get; } = new(false);
    }

    public class AutomationPattern<T> where T : class
    {
        private readonly T _pattern;

        internal AutomationPattern(T pattern = null) => _pattern = pattern;

        public bool IsSupported => _pattern is not null;

        public T Pattern => _pattern ?? throw new PatternNotSupportedException();

        public T PatternOrDefault => _pattern;
    }

    public class AutomationElementPatterns
    {
        public AutomationPattern<IGridPattern> Grid { get; } = new();

        public AutomationPattern<IInvokePattern> Invoke { get; } = new();

        public AutomationPattern<IValuePattern> Value { get; } = new();

        public AutomationPattern<IScrollPattern> Scroll { get; } = new();
    }
}

namespace FlaUI.Core.Patterns
{
    public interface IGridPattern
    {
        int ColumnCount { get; }
    }

    public interface IInvokePattern
    {
        void Invoke();
    }

    public interface IValuePattern
    {
        string Value { get; }

        void SetValue(string value);
    }

    public interface IScrollPattern
    {
        bool HorizontallyScrollable { get; }

        bool VerticallyScrollable { get; }

        double HorizontalScrollPercent { get; }

        double VerticalScrollPercent { get; }

        void SetScrollPercent(double horizontalPercent, double verticalPercent);
    }
}

namespace FlaUI.Core.Definitions
{
    public enum ControlType
    {
        Unknown,
        Button,
        ComboBox,
        Edit,
        List,
        ListItem,
        Pane,
        Text,
        Window
    }
}

namespace FlaUI.Core.Exceptions
{
    public class NoClickablePointException : Exception
    {
        public NoClickablePointException() : base("The element has no clickable point.") { }
    }

    public class PropertyNotSupportedException : Exception
    {
        public PropertyNotSupportedException() : base("The element does not support the property.") { }
    }

    public class PatternNotSupportedException : Exception
    {
        public PatternNotSupportedException() : base("The element does not support the pattern.") { }
    }
}

namespace FlaUI.Core.Tools
{
    public static class ExtensionMethods
    {
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
            => value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;
    }
}

namespace FlaUI.Core.Conditions
{
    // The namespace its callers import; no condition is built here.
    internal static class ConditionsNamespace { }
}

namespace FlaUI.Core
{
    // The namespace its callers import.
    internal static class CoreNamespace { }
}

namespace FlaUI.Core.Overlay
{
    public interface IOverlayManager
    {
        void Show(Rectangle rectangle, Color color, int durationInMs);
    }

    /// <summary>
    /// Draws nothing: there are no WinForms overlay windows here.
    /// </summary>
    public class WinFormsOverlayManager : IOverlayManager
    {
        public void Show(Rectangle rectangle, Color color, int durationInMs) { }
    }
}

namespace FlaUI.UIA3
{
    using FlaUI.Core.AutomationElements;

    public class UIA3Automation : IDisposable
    {
        /// <summary>
        /// The desktop spans the X screen when Images.Core's IVirtualScreen is registered.
        /// </summary>
        public AutomationElement GetDesktop()
            => new("Desktop", ControlType.Pane, Locator.Current.GetService<IVirtualScreen>()?.GetBounds() ?? Rectangle.Empty);

        public AutomationElement FromPoint(Point point) => GetDesktop();

        public AutomationElement FromHandle(IntPtr hwnd) => throw new InvalidOperationException($"There is no window with handle {hwnd}.");

        public void Dispose() { }
    }
}
