/*
 * Wraps a FlaUI UIA3 automation element as a UIElement, so clicking, focusing, typing, scrolling,
 * highlighting, combo-box selection and geometry queries all act on the one wrapped element. Mouse
 * button actions run inside a scope from the block-input provider, and typed text goes through a
 * keyboard emulator built on that same provider. GetIdentifier yields a native-handle identifier
 * when the element has a window handle and an XPath identifier otherwise; those identifiers
 * rebuild fresh wrappers later, as do the child and parent queries.
 */
using System;
using VALVINOR.Serialization;
using VisualProvider;
using Desktop.Core.BlockInputProviders;
using Desktop.Core.Keyboard;
using System.Runtime.InteropServices;
using VisualProvider.WindowsDesktop;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Threading.Tasks;
using Activities.Desktop.Properties;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Definitions;
using FlaUI.Core.Patterns;
using FlaUI.Core.Input;
using FlaUI.Core.Exceptions;
using FlaUI.Core.Conditions;

namespace Activities.Desktop.Core
{
    public class DesktopUIElementUIA3 : UIElement, IDpiAwareVisualElementBounds, IVisualElement, IIdentifiable<DesktopUIElementUIA3>, VisualProvider.VisualElement.IVisualElementGridPatternProperty, IVisualElementXPath
    {
        /// <summary>
        /// Every member reads this element; Dispose sets it to null, after which the wrapper must
        /// not be used.
        /// </summary>
        private AutomationElement _element;

        private readonly IBlockInputProvider _blockInputProvider;
        private readonly WindowsKeyboardEmulator _keyboardEmulator;

        public override bool IsEnabled => _element.IsEnabled;

        /// <summary>
        /// ValueOrDefault gives IntPtr.Zero when the element has no native window handle instead of
        /// throwing.
        /// </summary>
        public override IntPtr NWHandle => _element.Properties.NativeWindowHandle.ValueOrDefault;

        public override bool IsOffScreen => _element.IsOffscreen;

        public override string Name => GetProperty(nameof(Name));

        /// <summary>
        /// Returns -1 without the Grid pattern, so callers can tell "no grid" from a grid with zero
        /// columns.
        /// </summary>
        public override int GetColumnCount => _element.Patterns.Grid.IsSupported ? (int)_element.Patterns.Grid.Pattern.ColumnCount : -1;

        public DesktopUIElementUIA3(AutomationElement element)
        {
            _element = element;

            // Each wrapper, including each child or parent wrapper created below, builds its own
            // provider, and the emulator is handed that same instance.
            _blockInputProvider = new WindowsBlockInputProvider();
            _keyboardEmulator = new WindowsKeyboardEmulator(_blockInputProvider);
        }

        /// <summary>
        /// Keeps the base signature and passes the clickable-point coordinate type, so default
        /// offsets take the UIA clickable-point path.
        /// </summary>
        public override void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50)
        {
            Click(clickType, focusBeforeClick, offsetX, offsetY, Enums.CoordinateType.ClickablePoint);
        }

        public void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50, Enums.CoordinateType coordinateType = Enums.CoordinateType.ClickablePoint)
        {
            if (focusBeforeClick)
                Focus();

            // Only ClickablePoint with both offsets exactly 50 uses the UIA clickable point; any
            // other offset or coordinate type falls through to the rectangle-percentage path
            // below.
            if (coordinateType == Enums.CoordinateType.ClickablePoint && offsetX == offsetY && offsetX == 50)
            {
                try
                {
                    // Moving the pointer here surfaces NoClickablePointException before any button
                    // is pressed, rethrown as InvalidOperationException with a localized message.
                    Mouse.Position = _element.GetClickablePoint();
                }
                catch (NoClickablePointException e)
                {
                    throw new InvalidOperationException(Resources.Error_CantClickElement, e);
                }

                // The middle-click, down and up cases need an explicit point rather than an element
                // click.
                var clickablePoint = _element.GetClickablePoint();
                // Button actions happen inside the scope returned by UnblockAndCreateBlocker,
                // which is disposed right after the action.
                using (_blockInputProvider.UnblockAndCreateBlocker())
                {
                    switch (clickType)
                    {
                        case MouseClickType.LeftClick:
                            // Left, right and double clicks use the element's own click methods;
                            // the remaining cases act on the point fetched above.
                            _element.Click(false);
                            break;
                        case MouseClickType.RightClick:
                            _element.RightClick(false);
                            break;
                        case MouseClickType.DoubleClick:
                            _element.DoubleClick(false);
                            break;
                        case MouseClickType.MiddleClick:
                            Mouse.Click(clickablePoint, MouseButton.Middle);
                            break;
                        case MouseClickType.MouseDown:
                            Mouse.Position = clickablePoint;
                            Mouse.Down();
                            break;
                        case MouseClickType.MouseUp:
                            Mouse.Position = clickablePoint;
                            Mouse.Up();
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }

                return;
            }

            var rectangle = GetRectangle();
            // Offsets are percentages of the bounding rectangle, rounded to pixels: a rectangle at
            // (100, 200) sized 80x40 with offsets 25 and 75 gives X = 100 + 20 = 120 and Y = 200 +
            // 30 = 230. Offsets are not clamped, so values outside 0–100 land outside the element,
            // and an Empty rectangle gives (0, 0).
            var point = new Point(rectangle.X + (int)Math.Round(rectangle.Width * (offsetX / 100f)), rectangle.Y + (int)Math.Round(rectangle.Height * (offsetY / 100f)));
            Mouse.Position = point;
            using (_blockInputProvider.UnblockAndCreateBlocker())
            {
                switch (clickType)
                {
                    case MouseClickType.LeftClick:
                        Mouse.LeftClick(point);
                        break;
                    case MouseClickType.RightClick:
                        Mouse.RightClick(point);
                        break;
                    case MouseClickType.DoubleClick:
                        Mouse.LeftDoubleClick(point);
                        break;
                    case MouseClickType.MiddleClick:
                        Mouse.Click(point, MouseButton.Middle);
                        break;
                    case MouseClickType.MouseDown:
                        Mouse.Position = point;
                        Mouse.Down();
                        break;
                    case MouseClickType.MouseUp:
                        Mouse.Position = point;
                        Mouse.Up();
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Triggers the Invoke pattern without moving the mouse; any exception, including an
        /// unsupported pattern, returns false.
        /// </summary>
        public bool StandardInvoke()
        {
            try
            {
                _element.Patterns.Invoke.Pattern.Invoke();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Needs a parent window with a supported, non-zero native handle; it then shows the
        /// window, makes it foreground and waits until it responds. A missing handle or any
        /// exception returns false.
        /// </summary>
        private bool TrySetForegroundWindow()
        {
            try
            {
                var parentWindow = _element.GetParentWindow();

                if (parentWindow.Properties.NativeWindowHandle.IsSupported)
                {
                    var handle = parentWindow.Properties.NativeWindowHandle.ValueOrDefault;

                    if (handle != new IntPtr(0))
                    {
                        Win32.ShowWindow(handle, Win32.SW_SHOW);
                        Win32.SetForegroundWindow(handle);
                        Wait.UntilResponsive(parentWindow);

                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        public override void Focus()
        {
            // When UIA reports no clickable point, the parent window is brought forward first;
            // that result is ignored and focusing proceeds either way.
            if (!_element.TryGetClickablePoint(out _))
                TrySetForegroundWindow();

            try
            {
                // Focus failures are swallowed, so a caller cannot tell whether the element
                // actually received focus.
                _element.Focus();
            }
            catch
            {
            }
        }

        public void FocusNative()
        {
            try
            {
                _element.FocusNative();
            }
            catch
            {
            }
        }

        public override void HoverOn()
        {
            // Moves the pointer to the rectangle centre with integer halving, e.g. X 10 and width
            // 81 give X 50; no button is pressed.
            var itemPoint = _element.BoundingRectangle.Location;
            itemPoint.X += _element.BoundingRectangle.Width / 2;
            itemPoint.Y += _element.BoundingRectangle.Height / 2;
            Mouse.Position = itemPoint;
            Mouse.Position = itemPoint;
        }

        /// <summary>
        /// Existence is judged only by the offscreen flag, so an element scrolled out of view
        /// reports false.
        /// </summary>
        public override bool Exist() => !_element.IsOffscreen;

        public override string GetText() => _element.GetText();

        public override void EnterText(string text)
        {
            // Focus runs before the null check, so even null text focuses the element.
            Focus();

            if (text == null)
                return;

            // Empty text clears the field through the Value pattern, since typing nothing would
            // change nothing; without that pattern nothing happens.
            if (text == string.Empty)
            {
                _element.Patterns.Value.PatternOrDefault?.SetValue(string.Empty);
                return;
            }

            _keyboardEmulator.SendInput(text);
        }

        /// <summary>
        /// Unlike EnterText, sets the whole value through the Value pattern in one call; null text
        /// or any exception returns false.
        /// </summary>
        public bool DirectTextInput(string text)
        {
            Focus();

            if (text == null)
                return false;

            try
            {
                _element.Patterns.Value.Pattern.SetValue(text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override void Highlight(int milliseconds = 0)
        {
            // Zero means no explicit duration, leaving DrawHighlight to use its own default.
            TimeSpan? duration = null;
            if (milliseconds != 0)
                duration = TimeSpan.FromMilliseconds(milliseconds);

            // Drawing runs on a thread-pool task, but Wait blocks the caller until it ends;
            // drawing errors are swallowed.
            Task.Run(() =>
            {
                try
                {
                    _element.DrawHighlight(false, System.Drawing.Color.DarkOrange, duration);
                }
                catch
                {
                }
            }).Wait();
        }

        /// <summary>
        /// A COMException while reading bounds yields Rectangle.Empty, so callers test IsEmpty
        /// instead of catching.
        /// </summary>
        public override Rectangle GetRectangle()
        {
            try
            {
                return _element.BoundingRectangle;
            }
            catch (COMException) // try if element in modal state
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Rescales the bounds by Dpi.Default divided by the parent window's DPI, falling back to
        /// Dpi.Current when there is no parent window or its handle is zero.
        /// </summary>
        public Rectangle GetDpiAwareRectangle()
        {
            var rectangle = GetRectangle();
            // Empty bounds are returned unchanged, skipping the DPI lookups.
            if (rectangle.IsEmpty)
            {
                return rectangle;
            }

            double? windowDpi = null;
            var parentWindow = _element.GetParentWindow();
            if (parentWindow != null)
            {
                var parentWindowNativeHandle = parentWindow.Properties.NativeWindowHandle.ValueOrDefault;

                if (parentWindowNativeHandle != IntPtr.Zero)
                {
                    windowDpi = Dpi.GetDpiforWindow(parentWindowNativeHandle);
                }
            }

            double dpi = windowDpi ?? Dpi.Current;
            // A window at 1.5 times the default DPI gives k of about 0.667; at the default DPI k
            // is 1.
            double k = Dpi.Default / dpi;

            return rectangle.Scale(k);
        }

        public override string GetXPathToElement() => _element.GetXPathToElement();

        public override List<UIElement> GetChildElements()
        {
            // Each child becomes a new wrapper with its own provider and emulator; nothing is
            // cached, so each call builds a fresh list.
            return _element.FindAllChildren().OfType<AutomationElement>()
                    .Select(x => new DesktopUIElementUIA3(x))
                    .ToList<UIElement>();
        }

        public override UIElement GetParent()
        {
            var parent = _element.Parent;
            return parent is null ? null : new DesktopUIElementUIA3(parent);
        }

        public override void Scroll(Enums.ScrollDirection scrollDirection, double scrollPercent)
        {
            bool isLeftScroll = scrollDirection == Enums.ScrollDirection.Left;
            bool isRightScroll = scrollDirection == Enums.ScrollDirection.Right;
            bool isUpScroll = scrollDirection == Enums.ScrollDirection.Up;
            bool isDownScroll = scrollDirection == Enums.ScrollDirection.Down;

            // Elements without the Scroll pattern are left as they are and no error is raised.
            var scrollPattern = _element.Patterns.Scroll.PatternOrDefault;
            if (scrollPattern is null)
                return;

            // Left and up move toward 0 percent, so the step is negated; right and down add it.
            if ((isLeftScroll || isUpScroll))
                scrollPercent *= -1;

            double percentResult;

            // Only the requested axis changes; the other keeps its current percent. A horizontal
            // request on an element that cannot scroll horizontally does nothing and does not fall
            // back to the vertical axis.
            if ((isLeftScroll || isRightScroll) && scrollPattern.HorizontallyScrollable)
            {
                // For example, Left by 30 from 20 gives -10, clamped to 0; Right by 30 from 90
                // gives 120, clamped to 100.
                percentResult = scrollPattern.HorizontalScrollPercent + scrollPercent;

                // Edge cases are limits for scrolling
                percentResult = Math.Max(0, Math.Min(percentResult, 100));
                scrollPattern.SetScrollPercent(percentResult, scrollPattern.VerticalScrollPercent);
            }
            else if ((isUpScroll || isDownScroll) && scrollPattern.VerticallyScrollable)
            {
                percentResult = scrollPattern.VerticalScrollPercent + scrollPercent;

                // Edge cases are limits for scrolling
                percentResult = Math.Max(0, Math.Min(percentResult, 100));
                scrollPattern.SetScrollPercent(scrollPattern.HorizontalScrollPercent, percentResult);
            }
        }

        public override void Dispose()
        {
            _element = null;
        }

        /// <summary>
        /// A supported native window handle gives the handle identifier; otherwise an XPath to the
        /// element is computed at this moment.
        /// </summary>
        public virtual ISerializableIdentifier<DesktopUIElementUIA3> GetIdentifier()
        {
            if (_element.Properties.NativeWindowHandle.IsSupported)
            {
                return new DesktopElementNativeHandleIdentifier { Handle = _element.Properties.NativeWindowHandle.Value };
            }

            return new DesktopElementXPathIdentifier { XPath = _element.GetXPathToElement(false) };
        }

        /// <summary>
        /// Yields null when no attribute matches the name.
        /// </summary>
        protected override string GetPropertyValue(string propertyName) => _element.GetElementAttributeByName(propertyName)?.Value;

        /// <summary>
        /// The names come from the list in FlaUIAutomationElementExtension, copied into a new array
        /// on each call.
        /// </summary>
        protected override IEnumerable<string> GetPropertyNames() => FlaUIAutomationElementExtension.AllArgumentNames.ToArray();

        ISerializableIdentifier IIdentifiable.GetIdentifier() => GetIdentifier();

        /// <summary>
        /// Selects by zero-based position; non-combo-box elements return false untouched, and the
        /// list is collapsed again whether or not an item was chosen.
        /// </summary>
        public bool SelectItemInElement(int itemIndex)
        {
            bool result = false;

            if (_element.ControlType is not ControlType.ComboBox)
                return result;

            var comboBox = _element.AsComboBox();

            comboBox.Expand();
            // The Length check bounds the index only from above, so itemIndex must not be
            // negative; an index past the end leaves result false.
            if (comboBox.Items != null && comboBox.Items.Length > itemIndex)
            {
                var item = comboBox.Items[itemIndex];
                // Editable combo boxes get the item's text written into their edit field instead
                // of a selection.
                if (comboBox.IsEditable)
                {
                    comboBox.EditableText = item.Text;
                }
                else
                {
                    item.Select();
                }
                result = item is not null;
            }
            comboBox.Collapse();

            return result;
        }

        /// <summary>
        /// Picks the first item whose text equals itemName once non-breaking spaces (char 160)
        /// become ordinary spaces; the comparison is ordinal and case-sensitive, so "New" + char
        /// 160 + "File" matches "New File" but not "new file".
        /// </summary>
        public bool SelectItemInElement(string itemName)
        {
            bool result = false;

            if (_element.ControlType is not ControlType.ComboBox)
                return result;

            ComboBox comboBox = _element.AsComboBox();

            comboBox.Expand();
            if (comboBox.Items != null)
            {
                var item = comboBox.Items
                    .FirstOrDefault(item => item.Text.Replace((char)160, ' ')
                    .Equals(itemName));
                if (item != null)
                {
                    if (comboBox.IsEditable)
                    {
                        // The edit field receives the item's original text, which may still hold
                        // the non-breaking spaces.
                        comboBox.EditableText = item.Text;
                    }
                    else
                    {
                        item.Select();
                    }
                }
                // False when no item matches; Collapse still runs afterwards.
                result = item is not null;
            }
            comboBox.Collapse();

            return result;
        }
    }
}
