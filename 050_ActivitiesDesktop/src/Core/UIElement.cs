using System.Drawing;
using Activities.Desktop.Enums;
using VisualProvider;

namespace Activities.Desktop.Core
{
    /// <summary>
    /// Which automation back end finds desktop elements.
    /// </summary>
    public enum VisualDesktopProvider
    {
        UIA3,
        MSAA
    }

    /// <summary>
    /// Where a step runs: on this desktop or inside a Citrix session.
    /// </summary>
    public enum RuntimerKind
    {
        Windows,
        Citrix
    }

    /// <summary>
    /// A desktop element as the activities use it, whatever back end (UIA3, MSAA, SAP GUI, Java) found it.
    /// </summary>
    public abstract class UIElement : IVisualElementXPath, IVisualElementBounds, IDisposable
    {
        public abstract bool IsEnabled { get; }

        public abstract IntPtr NWHandle { get; }

        public abstract bool IsOffScreen { get; }

        /// <summary>
        /// The element's "Name" property.
        /// </summary>
        public virtual string Name => GetProperty(nameof(Name));

        /// <summary>
        /// -1 when the element is not a grid.
        /// </summary>
        public virtual int GetColumnCount => -1;

        public abstract void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50);

        public abstract void Focus();

        public abstract void HoverOn();

        public abstract bool Exist();

        public abstract string GetText();

        public abstract void EnterText(string text);

        public abstract void Highlight(int milliseconds = 0);

        public abstract Rectangle GetRectangle();

        public abstract string GetXPathToElement();

        public abstract List<UIElement> GetChildElements();

        public abstract UIElement GetParent();

        public abstract void Scroll(ScrollDirection scrollDirection, double scrollPercent);

        public abstract void Dispose();

        /// <summary>
        /// The value of a named property, or null when the element has none by that name.
        /// </summary>
        public string GetProperty(string propertyName) => GetPropertyValue(propertyName);

        protected abstract string GetPropertyValue(string propertyName);

        protected abstract IEnumerable<string> GetPropertyNames();

        public virtual string GetXPath() => GetXPathToElement();

        public IEnumerable<IVisualElement> EnumerateParents()
        {
            for (var parent = GetParent(); parent is not null; parent = parent.GetParent())
                yield return parent;
        }
    }
}
