using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using WM = global::Windows.Win32.PInvoke;

namespace UI.Controls;

public class PopUpNotTopMost : Popup
{
    public static readonly DependencyProperty IsTopmostProperty = DependencyProperty.Register(nameof(IsTopmost), typeof(bool), typeof(PopUpNotTopMost), new FrameworkPropertyMetadata(false, OnIsTopmostChanged));
    /// <summary>
    /// Popup's own position update is not public, so it is reached by reflection. If the method is
    /// not found, UpdatePosition does nothing.
    /// </summary>
    private static readonly MethodInfo? _popUpUpdatePositionMethod = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);

    private readonly MouseButtonEventHandler _childPreviewMouseLeftButtonDownHandler;
    private readonly DependencyPropertyDescriptor _verticalOffsetPropertyDescriptor;

    private bool _isLoaded;
    private bool? _currentTopMost;
    private Window? _parentWindow;
    private ScrollViewer? _parentScrollViewer;
    private double _userSetVerticalOffset;

    public PopUpNotTopMost()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnLoaded;

        _childPreviewMouseLeftButtonDownHandler = OnChildPreviewMouseLeftButtonDown;

        _verticalOffsetPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(VerticalOffsetProperty, typeof(Popup));
        _verticalOffsetPropertyDescriptor.AddValueChanged(this, VerticalOffsetPropertyChanged);
        Placement = PlacementMode.Bottom;
    }

    public bool IsTopmost
    {
        get => (bool)GetValue(IsTopmostProperty);
        set => SetValue(IsTopmostProperty, value);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Handlers are attached once per load. Unloading detaches them and the next load attaches
        // them again.
        if (_isLoaded)
        {
            // A second Loaded with no Unloaded between attaches nothing more
            return;
        }

        _isLoaded = true;

        _verticalOffsetPropertyDescriptor.RemoveValueChanged(this, VerticalOffsetPropertyChanged);
        _verticalOffsetPropertyDescriptor.AddValueChanged(this, VerticalOffsetPropertyChanged);
        Child?.AddHandler(PreviewMouseLeftButtonDownEvent, _childPreviewMouseLeftButtonDownHandler, true);

        _parentWindow = Window.GetWindow(this);
        _parentScrollViewer = Extensions.FindVisualAncestor<ScrollViewer>(this);

        if (_parentWindow is null)
        {
            return;
        }

        _parentWindow.Activated += OnParentWindowActivated;
        _parentWindow.Deactivated += OnParentWindowDeactivated;
        _parentWindow.StateChanged += OnParentWindowStateChanged;
        _parentWindow.LocationChanged += OnParentWindowLocationChanged;

        if (_parentScrollViewer is null)
        {
            return;
        }

        _parentScrollViewer.ScrollChanged += HandleParentScrollViewerScrollChanged;
    }

    private void OnUnLoaded(object sender, RoutedEventArgs e) // Memory leak prevent
    {
        _isLoaded = false;
        Child?.RemoveHandler(PreviewMouseLeftButtonDownEvent, _childPreviewMouseLeftButtonDownHandler);
        _verticalOffsetPropertyDescriptor.RemoveValueChanged(this, VerticalOffsetPropertyChanged);

        if (_parentWindow is null)
        {
            return;
        }

        _parentWindow.Activated -= OnParentWindowActivated;
        _parentWindow.Deactivated -= OnParentWindowDeactivated;
        _parentWindow.StateChanged -= OnParentWindowStateChanged;
        _parentWindow.LocationChanged -= OnParentWindowLocationChanged;

        if (_parentScrollViewer is null)
        {
            return;
        }

        _parentScrollViewer.ScrollChanged -= HandleParentScrollViewerScrollChanged;
    }

    private void OnParentWindowActivated(object? sender, EventArgs e)
    {
        SetTopmostState(true);
    }

    private void OnParentWindowStateChanged(object? sender, EventArgs e)
    {
        // Any change of window state, such as minimizing or maximizing, closes the popup.
        IsOpen = false;
    }

    private void OnParentWindowLocationChanged(object? sender, EventArgs e)
    {
        // A popup window does not follow its owner, so a move of the window recomputes the offset
        // and forces a new position.
        AlignPopup();
        UpdatePosition();
    }

    private void OnParentWindowDeactivated(object? sender, EventArgs e)
    {
        // Without IsTopmost, deactivation drops the popup out of topmost. The popup is closed in
        // every case.
        if (!IsTopmost)
        {
            SetTopmostState(IsTopmost);
            IsOpen = false;
        }
        IsOpen = false;
    }

    /// <summary>
    /// The popup is made topmost for a moment and then set back to not topmost. A click brings it
    /// in front, and it then sits above its window but not above other windows.
    /// </summary>
    private void OnChildPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        SetTopmostState(true);

        // This part needed for the scenario when IsTopmost==true is set just before the parent window is deactivated
        if (_parentWindow is not null && !_parentWindow.IsActive && !IsTopmost)
        {
            // Activate parent window to update Z order
            _parentWindow.Activate();
        }

        SetTopmostState(false);
    }
    
    private void HandleParentScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        AlignPopup();
        UpdatePosition();
    }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        _currentTopMost = null;
        SetTopmostState(IsTopmost);
        
        AlignPopup();
    }

    private void UpdatePosition()
    {
        if (IsOpen)
        {
            _popUpUpdatePositionMethod?.Invoke(this, null);
        }
    }

    private void SetTopmostState(bool shouldBeTopMost)
    {
        // The cached state avoids repeated SetWindowPos calls. OnOpened clears it because the
        // popup's window can change between openings.
        if(_currentTopMost == shouldBeTopMost)
        {
            return;
        }

        // The popup lives in its own native window. Until that window exists there is nothing to
        // reorder.
        if (Child is null || PresentationSource.FromVisual(Child) is not HwndSource source)
        {
            return;
        }
        
        HWND hwnd = (HWND)source.Handle;

        if (WM.GetWindowRect(hwnd, out var rect) == false)
        {
            return;
        }

        if (shouldBeTopMost)
        {
            WM.SetWindowPos(hwnd, WM.HWND_TOPMOST, rect.left, rect.top, (int)Width, (int)Height, WM.TOPMOST_FLAGS);
        }
        else
        {
            // First step to set Z order above new parent but below other siblings
            WM.SetWindowPos(hwnd, WM.HWND_BOTTOM, rect.left, rect.top, (int)Width, (int)Height, WM.TOPMOST_FLAGS);
            // Second step to set Z order above new parent and above other siblings
            WM.SetWindowPos(hwnd, WM.HWND_TOP, rect.left, rect.top, (int)Width, (int)Height, WM.TOPMOST_FLAGS);
            // Third step to reset Z order (so it's above parent but below siblings)
            WM.SetWindowPos(hwnd, WM.HWND_NOTOPMOST, rect.left, rect.top, (int)Width, (int)Height, WM.TOPMOST_FLAGS);
        }

        _currentTopMost = shouldBeTopMost;
    }

    private void AlignPopup()
    {
        // Alignment only runs while the popup is open, has a placement target shown in a live
        // visual tree, and sits inside a scroll viewer.
        if (_parentScrollViewer is null || PlacementTarget is null || PresentationSource.FromVisual(PlacementTarget) is null || !IsOpen)
        {
            return;
        }
        
        Placement = PlacementMode.Relative;
        double verticalOffset;
        bool forceBottomHalf = false;
        
        // Vertical beginning of the PlacementTarget (comboBox.PART_TextBox) inside of the ScrollViewer (we don't have to use absolute coordinates)
        Point targetTranslatePoint = PlacementTarget.TranslatePoint(new Point(), _parentScrollViewer);
        
        // Top point of the PlacementTarget (comboBox.PART_TextBox) in screen coordinates
        Point targetPointToScreen = PlacementTarget.PointToScreen(new Point(0,0));
        
        // Updated DPI according to monitor on which current PlacementTarget is located
        DpiScale dpiScale = VisualTreeHelper.GetDpi(PlacementTarget);
        
        // Bottom edge of the current monitor in screen coordinates
        double clientScreenHeight = GetCurrentScreenHeight();

        // If target is partially visible then set vertical offset to display popup box on the visible area
        double popupMenuBottomEndPoint = targetTranslatePoint.Y + PlacementTarget.RenderSize.Height;
        if (popupMenuBottomEndPoint > _parentScrollViewer.ActualHeight)
        {
            // When the target is cut off at the bottom of the viewer, the offset is reduced by the
            // hidden part. Example: a target 30 high at y 380 in a viewer 400 high ends at 410, so
            // the offset is 30 - 10 = 20 plus the user offset.
            verticalOffset = PlacementTarget.RenderSize.Height -  (popupMenuBottomEndPoint - _parentScrollViewer.ActualHeight) + _userSetVerticalOffset;
        }
        else
        {
            verticalOffset = PlacementTarget.RenderSize.Height;
        }
        
        // If bottom point of the popupBox ends out of the visible screen region then set vertical offset to display popup in the top half
        if (targetPointToScreen.Y + Child.RenderSize.Height * dpiScale.DpiScaleY + verticalOffset * dpiScale.DpiScaleY > clientScreenHeight)
        {
            verticalOffset = _userSetVerticalOffset;
            forceBottomHalf = true;
        }

        if (forceBottomHalf)
        {
            if (targetTranslatePoint.Y < 0)
            {
                // When the top of the target is scrolled above the viewer, the popup is moved down
                // by that hidden amount. Example: a popup 150 high with the target top at -20
                // gives an offset of -130.
                verticalOffset = -Child.RenderSize.Height + Math.Abs(targetTranslatePoint.Y);
            }
            else
            {
                verticalOffset = -Child.RenderSize.Height;
            }
        }
        
        
        // The change watcher is detached while the computed offset is written, so it is not
        // recorded as the user's offset in _userSetVerticalOffset.
        _verticalOffsetPropertyDescriptor.RemoveValueChanged(this, VerticalOffsetPropertyChanged);
        VerticalOffset = verticalOffset;
        _verticalOffsetPropertyDescriptor.AddValueChanged(this, VerticalOffsetPropertyChanged);
    }

    /// <summary>
    /// Returns the bottom edge, in screen coordinates, of the desktop active screen. If there are 2 monitors with different resolution, the taller one is current.
    /// Using SystemParameters.WorkArea.Height is not recommended, as it returns height of the primary screen
    /// </summary>
    /// <returns></returns>
    private double GetCurrentScreenHeight()
    {
        double screenHeight = 0;
        
        // Uses the monitor nearest to the popup's window. If the lookup fails, the bottom edge is 0,
        // and the check in AlignPopup then treats the popup as not fitting below.
        HMONITOR monitorFromWindow = WM.MonitorFromWindow((HWND)((HwndSource)PresentationSource.FromVisual(this)).Handle, MONITOR_FROM_FLAGS.MONITOR_DEFAULTTONEAREST);
        if (monitorFromWindow != IntPtr.Zero)
        {
            // cbSize has to be set before GetMonitorInfo reads the structure.
            MONITORINFO mInfo = new MONITORINFO { cbSize = (uint)Marshal.SizeOf(typeof(MONITORINFO)) };
            if (WM.GetMonitorInfo(monitorFromWindow, ref mInfo))
            {
                // This is the bottom of the full monitor area, including any taskbar area.
                screenHeight = mInfo.rcMonitor.bottom;
            }
        }

        return screenHeight;
    }

    private void UpdateUserSetVerticalOffset()
    {
        _userSetVerticalOffset = VerticalOffset;
    }

    private static void OnIsTopmostChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is PopUpNotTopMost popup)
        {
            popup.SetTopmostState(popup.IsTopmost);
        }
    }

    private static void VerticalOffsetPropertyChanged(object? sender, EventArgs e)
    {
        if (sender is PopUpNotTopMost popup)
        {
            popup.UpdateUserSetVerticalOffset();
        }
    }
}
