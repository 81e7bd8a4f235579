/*
 * Wraps an MSAAElement as a UIElement so desktop activities can click, type, scroll, select list
 * items, highlight and read properties through the Microsoft Active Accessibility tree. Reads and
 * actions go straight to the wrapped element. Mouse input goes through FlaUI's Mouse, and keyboard
 * input goes through a WindowsKeyboardEmulator built on the same block-input provider whose
 * UnblockAndCreateBlocker result is held during each click. Parent and child lookups wrap the
 * related MSAA elements in new instances of this class, and GetIdentifier turns the element into a
 * serializable identifier. After Dispose clears the wrapped element, most members fail when they
 * dereference it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Activities.Desktop.Enums;
using Desktop.Core.BlockInputProviders;
using Desktop.Core.Keyboard;
using FlaUI.Core.Exceptions;
using FlaUI.Core.Input;
using VisualProvider;
using VisualProvider.WindowsDesktop;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

namespace Activities.Desktop.Core
{
    public class DesktopUIElementMSAA : UIElement, IDpiAwareVisualElementBounds, VALVINOR.Serialization.IIdentifiable<DesktopUIElementMSAA>
    {
        /// <summary>
        /// Win32 SW_SHOW command passed to ShowWindow in TrySetNativeFocusWindow.
        /// </summary>
        private const int SwShow = 5;

        /// <summary>
        /// Nullable only so that Dispose can clear it; every other member uses null-forgiving
        /// access and assumes it is still set.
        /// </summary>
        private MSAAElement? _element;

        private readonly IBlockInputProvider _blockInputProvider;
        /// <summary>
        /// Built around the same provider instance as _blockInputProvider, so keyboard and mouse
        /// input share one provider per wrapper.
        /// </summary>
        private readonly WindowsKeyboardEmulator _keyboardEmulator;

        /// <summary>
        /// Each wrapper creates its own providers, so the wrappers returned by GetChildElements and
        /// GetParent do not share them with this one.
        /// </summary>
        public DesktopUIElementMSAA(MSAAElement element)
        {
            _element = element;
            _blockInputProvider = new WindowsBlockInputProvider();
            _keyboardEmulator = new WindowsKeyboardEmulator(_blockInputProvider);
        }

        public override bool IsEnabled
        {
            get => _element!.IsEnabled;
        }

        public override IntPtr NWHandle
        {
            get => _element!.NativeWindowHandle;
        }

        public override bool IsOffScreen => _element!.IsOffscreen;

        public override string Name => _element!.Name;

        public bool IsFocusable => _element!.IsFocusable;

        public bool IsSelected => _element!.IsSelected;

        /// <summary>
        /// The caller owns the returned Bitmap. When GetRectangle falls back to Rectangle.Empty,
        /// the zero-sized Bitmap constructor throws.
        /// </summary>
        public Tuple<Bitmap, Rectangle> GetBitmapWithLocation()
        {
            var rect = GetRectangle();
            var bmp = new Bitmap(rect.Width, rect.Height);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                // Copies whatever is on screen at the element's bounds into the bitmap's origin,
                // so a window covering the element is captured too.
                g.CopyFromScreen(rect.X, rect.Y,
                    0,
                    0,
                    new Size(rect.Width, rect.Height));
            }

            return new Tuple<Bitmap, Rectangle>(bmp, rect);
        }

        /// <summary>
        /// Forwards with CoordinateType.ClickablePoint, so a call with the default 50/50 offsets
        /// takes the clickable-point path of the overload.
        /// </summary>
        public override void Click(
            MouseClickType clickType = MouseClickType.LeftClick,
            bool focusBeforeClick = true,
            int offsetX = 50,
            int offsetY = 50)
        {
            Click(clickType, focusBeforeClick, offsetX, offsetY, CoordinateType.ClickablePoint);
        }

        /// <summary>
        /// Picks one of two paths. ClickablePoint mode with both offsets at exactly 50 clicks the
        /// element's MSAA clickable point. Any other combination clicks a percentage position
        /// inside the bounding rectangle.
        /// </summary>
        public void Click(
            MouseClickType clickType = MouseClickType.LeftClick,
            bool focusBeforeClick = true,
            int offsetX = 50,
            int offsetY = 50,
            CoordinateType coordinateType = CoordinateType.ClickablePoint)
        {
            if (focusBeforeClick)
            {
                FocusNative();
            }

            // Only the exact pair 50/50 qualifies: ClickablePoint with offsets 50 and 40 falls
            // through to the rectangle path, as does any other coordinate type with 50/50.
            if (coordinateType == CoordinateType.ClickablePoint && offsetX == offsetY && offsetX == 50)
            {
                try
                {
                    // This first lookup both moves the pointer and turns a missing clickable point
                    // into an InvalidOperationException with the localized message. The point is
                    // then read again for the click itself.
                    Mouse.Position = _element!.GetClickablePoint();
                }
                catch (NoClickablePointException ex)
                {
                    throw new InvalidOperationException(Properties.Resources.Error_CantClickElement, ex);
                }

                var point = _element!.GetClickablePoint();

                // The disposable lives until the method returns, so it covers the whole mouse
                // action in the switch below.
                using var _ = _blockInputProvider.UnblockAndCreateBlocker();

                switch (clickType)
                {
                    case MouseClickType.LeftClick:
                        Mouse.LeftClick(point);
                        break;
                    case MouseClickType.RightClick:
                        Mouse.RightClick(point);
                        break;
                    case MouseClickType.DoubleClick:
                        Mouse.DoubleClick(point);
                        break;
                    case MouseClickType.MiddleClick:
                        Mouse.Click(point, FlaUI.Core.Input.MouseButton.Middle);
                        break;
                    // MouseDown and MouseUp move the pointer and then press or release only the
                    // left button, whatever button a caller might expect.
                    case MouseClickType.MouseDown:
                        Mouse.Position = point;
                        Mouse.Down(FlaUI.Core.Input.MouseButton.Left);
                        break;
                    case MouseClickType.MouseUp:
                        Mouse.Position = point;
                        Mouse.Up(FlaUI.Core.Input.MouseButton.Left);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(clickType));
                }

                // Ends here so the rectangle path below does not click a second time.
                return;
            }

            // GetRectangle yields Rectangle.Empty when reading the bounds raises a COMException.
            var rect = GetRectangle();

            try
            {
                // The throw and the matching catch turn an empty rectangle into the same
                // InvalidOperationException that the clickable-point path raises.
                if (rect == Rectangle.Empty)
                {
                    throw new NoClickablePointException();
                }
            }
            catch (NoClickablePointException ex)
            {
                throw new InvalidOperationException(Properties.Resources.Error_CantClickElement, ex);
            }

            // Offsets are percentages of width and height measured from the top-left corner. For a
            // rectangle at (100,200) sized 80x40 with offsets 25 and 75, the point is (100+20,
            // 200+30) = (120,230). Offsets below 0 or above 100 land outside the element.
            var actualClickPoint = new Point(rect.X + (int)Math.Round(rect.Width * (offsetX / 100.0f)),
                rect.Y + (int)Math.Round(rect.Height * (offsetY / 100.0f)));

            Mouse.Position = actualClickPoint;
            // Created after the pointer has already moved, so only the click itself runs inside
            // the blocker's scope.
            using var __ = _blockInputProvider.UnblockAndCreateBlocker();
            switch (clickType)
            {
                case MouseClickType.LeftClick:
                    Mouse.LeftClick(actualClickPoint);
                    break;
                case MouseClickType.RightClick:
                    Mouse.RightClick(actualClickPoint);
                    break;
                case MouseClickType.DoubleClick:
                    Mouse.DoubleClick(actualClickPoint);
                    break;
                case MouseClickType.MiddleClick:
                    Mouse.Click(actualClickPoint, FlaUI.Core.Input.MouseButton.Middle);
                    break;
                case MouseClickType.MouseDown:
                    Mouse.Position = actualClickPoint;
                    Mouse.Down(FlaUI.Core.Input.MouseButton.Left);
                    break;
                case MouseClickType.MouseUp:
                    Mouse.Position = actualClickPoint;
                    Mouse.Up(FlaUI.Core.Input.MouseButton.Left);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(clickType));
            }
        }

        // this method will return true if the element was invoked, false otherwise
        public bool StandardInvoke()
        {
            // Every exception from Invoke, of any type, is swallowed and reported as false.
            try
            {
                _element!.Invoke();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only asks the element itself for focus. FocusNative also shows its native window and
        /// brings it to the foreground first.
        /// </summary>
        public override void Focus()
        {
            _element!.TrySetFocus();
        }

        public void FocusNative()
        {
            TrySetNativeFocusWindow();

            _element!.TrySetFocus();
        }

        /// <summary>
        /// When no point can be obtained, the method does nothing and raises no error.
        /// </summary>
        public override void HoverOn()
        {
            //their name is lie, it does not returns clickable point,
            // it actually returns point which is inside bounds
            if (_element!.TryGetClickablePoint(out var point))
            {
                Mouse.Position = point;
                Mouse.Position = point;
            }
        }

        /// <summary>
        /// Returns the inverse of the offscreen flag as the result.
        /// </summary>
        public override bool Exist()
        {
            // Visibility is the only test, so an element that is present but scrolled out of view
            // reports false.
            return !_element!.IsOffscreen;
        }

        public override string GetText()
        {
            // Falls back to Name only when Text is null or whitespace and the control is neither
            // Text nor EditableText. For those two types an empty or null Text is returned as it
            // is.
            string? text = _element!.Text;

            if (string.IsNullOrWhiteSpace(text) &&
                _element.ControlType != AccessibleUIItemType.Text &&
                _element.ControlType != AccessibleUIItemType.EditableText)
            {
                text = _element.Name;
            }

            return text!;
        }

        // Emulate user Common keyboard to select current text, delete, and input.
        public override void EnterText(string text)
        {
            // Focus happens before the null check, so null text still moves focus but types
            // nothing.
            this.Focus();

            if (text == null)
            {
                return;
            }

            // An empty string clears the field with Ctrl+A followed by Delete. Non-empty text is
            // sent without this select-and-delete step, so existing content is not cleared first.
            if (text == string.Empty)
            {
                _keyboardEmulator.HoldKey(EmulatedKeyCode.CONTROL);
                _keyboardEmulator.HoldKey(EmulatedKeyCode.KEY_A);
                _keyboardEmulator.ReleaseKey(EmulatedKeyCode.KEY_A);
                _keyboardEmulator.ReleaseKey(EmulatedKeyCode.CONTROL);
                _keyboardEmulator.HoldKey(EmulatedKeyCode.DELETE_KEY);
                _keyboardEmulator.ReleaseKey(EmulatedKeyCode.DELETE_KEY);

                return;
            }

            _keyboardEmulator.SendInput(text);
        }

        /// <summary>
        /// Sets the value without keystrokes; false for null text or when the object takes no value.
        /// </summary>
        public bool DirectTextInput(string text)
        {
            // Focus is requested even when text is null and the result is false.
            Focus();

            return text != null && _element!.TrySetValue(text);
        }

        public override void Highlight(int milliseconds = 0)
        {
            // The drawing runs on a thread-pool task that the caller waits on, so the call blocks
            // until DrawHighlight returns. Any exception it throws is discarded.
            Task.Run(() =>
            {
                try
                {
                    _element!.DrawHighlight(milliseconds);
                }
                catch
                {
                    //ignored
                }
            }).Wait();
        }

        public override Rectangle GetRectangle()
        {
            // Only a COMException maps to Rectangle.Empty; any other exception reaches the caller.
            try
            {
                return _element!.BoundingRectangle;
            }
            catch (COMException)
            {
                return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Divides out the window's DPI so the bounds are expressed at Dpi.Default. A window at 1.5
        /// times the default DPI gives a scale of 2/3, so bounds of 300x150 come out at about
        /// 200x100 after Scale. Empty bounds are returned unscaled.
        /// </summary>
        public Rectangle GetDpiAwareRectangle()
        {
            var bounds = GetRectangle();
            if (bounds.IsEmpty)
            {
                return bounds;
            }

            double dpi;
            // Uses the DPI of the element's own window when it has a handle, otherwise the current
            // DPI.
            var handle = _element!.NativeWindowHandle;
            if (handle != IntPtr.Zero)
            {
                dpi = Dpi.GetDpiforWindow(handle);
            }
            else
            {
                dpi = Dpi.Current;
            }

            var scale = Dpi.Default / dpi;
            return bounds.Scale(scale);
        }

        public override string GetXPathToElement()
        {
            return _element!.GetXPathToElement();
        }

        public override List<UIElement> GetChildElements()
        {
            // Only children that are MSAAElement instances are kept, and each gets a new wrapper
            // with its own input providers.
            return _element!.Children
                .OfType<MSAAElement>()
                .Select(x => new DesktopUIElementMSAA(x))
                .ToList<UIElement>();
        }

        public override UIElement? GetParent()
        {
            var parent = _element!.Parent;
            if (parent == null)
            {
                return null;
            }

            return new DesktopUIElementMSAA(parent);
        }

        public override void Scroll(ScrollDirection scrollDirection, double scrollPercent)
        {
            // Left and Up are negated before dispatch; Left and Right go to HorizontalScroll, Up
            // and Down to VerticalScroll.
            var scrollDown = scrollDirection == ScrollDirection.Down;
            var scrollRight = scrollDirection == ScrollDirection.Right;
            var scrollUp = scrollDirection == ScrollDirection.Up;
            var scrollLeft = scrollDirection == ScrollDirection.Left;

            //value between 0..1
            if (scrollLeft || scrollUp)
            {
                scrollPercent *= -1;
            }

            // Any other ScrollDirection value matches neither branch and scrolls nothing.
            if (scrollLeft || scrollRight)
            {
                _element!.HorizontalScroll(scrollPercent);
                return;
            }

            if (scrollUp || scrollDown)
            {
                _element!.VerticalScroll(scrollPercent);
            }
        }

        /// <summary>
        /// Only clears the reference. The input providers are left as they are, and later calls to
        /// most members fail.
        /// </summary>
        public override void Dispose()
        {
            _element = null;
        }

        /// <summary>
        /// A nonzero native window handle wins and gives a handle identifier. Otherwise the XPath
        /// is computed now and stored in an XPath identifier.
        /// </summary>
        public virtual VALVINOR.Serialization.ISerializableIdentifier<DesktopUIElementMSAA> GetIdentifier()
        {
            if (_element!.NativeWindowHandle != IntPtr.Zero)
            {
                return new DesktopElementNativeHandleIdentifierMSAA { Handle = _element.NativeWindowHandle };
            }

            return new DesktopElementXPathIdentifierMSAA { XPath = _element.GetXPathToElement() };
        }

        /// <summary>
        /// Reflects over the element's runtime type and takes the first public property whose name
        /// matches exactly, case-sensitively. Returns its value's ToString, or null when no
        /// property matches or the value is null.
        /// </summary>
        protected override string? GetPropertyValue(string propertyName)
        {
            return _element!.GetType()
                .GetProperties()
                .Where(p => p.Name == propertyName)
                .FirstOrDefault()?
                .GetValue(_element)?
                .ToString();
        }

        /// <summary>
        /// Lists the public property names of the element's runtime type, inherited ones included.
        /// </summary>
        protected override IEnumerable<string> GetPropertyNames()
        {
            return _element!.GetType()
                .GetProperties()
                .Select(p => p.Name)
                .ToArray();
        }

        /// <summary>
        /// The non-generic interface form delegates to the generic GetIdentifier.
        /// </summary>
        VALVINOR.Serialization.ISerializableIdentifier VALVINOR.Serialization.IIdentifiable.GetIdentifier()
        {
            return GetIdentifier();
        }

        /// <summary>
        /// Acts only on combo boxes; any other control returns false and nothing happens. It opens
        /// the box by invoking its first push-button child, finds the first List beneath it through
        /// FindList, and invokes the item at itemIndex.
        /// </summary>
        public bool SelectItemInElement(int itemIndex)
        {
            var selected = false;

            // if selected item is comboBox,then we need to invoke it
            if (_element!.ControlType == AccessibleUIItemType.ComboBox)
            {
                try
                {
                    var button = _element.Children.Where(child => child.ControlType == AccessibleUIItemType.PushButton)
                        .FirstOrDefault();

                    button?.Invoke();

                    // Comparing with true turns a missing list into false. An index that throws,
                    // or any other failure, lands in the catch, which left-clicks the combo box
                    // and leaves the result false.
                    selected = FindList(_element)?.Children[itemIndex].Invoke() == true;
                }
                catch
                {
                    _element!.LeftClick();
                }
            }

            return selected;
        }

        /// <summary>
        /// Follows the same flow as the index overload but picks the first list item whose RealName
        /// equals itemName exactly. When no item matches, the result is false and no fallback click
        /// happens.
        /// </summary>
        public bool SelectItemInElement(string itemName)
        {
            var selected = false;

            // if selected item is comboBox,then we need to invoke it
            if (_element!.ControlType == AccessibleUIItemType.ComboBox)
            {
                try
                {
                    var button = _element.Children.Where(child => child.ControlType == AccessibleUIItemType.PushButton)
                        .FirstOrDefault();

                    button?.Invoke();

                    selected = FindList(_element)?.Children.Where(child => child.RealName == itemName).FirstOrDefault()
                        ?.Invoke() == true;
                }
                catch
                {
                    _element!.LeftClick();
                }
            }
            return selected;
        }

        /// <summary>
        /// Failures are swallowed so that FocusNative still goes on to the element-level focus
        /// request.
        /// </summary>
        private void TrySetNativeFocusWindow()
        {
            try
            {
                var nativeWindowHandle = _element!.NativeWindowHandle;
                if (nativeWindowHandle != IntPtr.Zero)
                {
                    Win32.ShowWindow(nativeWindowHandle, SwShow);
                    Win32.SetForegroundWindow(nativeWindowHandle);
                }
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        /// First checks the direct children for a List, then recurses into each child in order and
        /// returns the first match found. Returns null when no descendant is a List.
        /// </summary>
        private MSAAElement? FindList(MSAAElement element)
        {
            var list = element.Children.Where(it => it.ControlType == AccessibleUIItemType.List).FirstOrDefault();
            if (list != null)
            {
                return list;
            }

            foreach (var child in element.Children)
            {
                list = FindList(child);
                if (list != null)
                {
                    break;
                }
            }

            return list;
        }
    }
}
