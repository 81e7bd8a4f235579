/*
 * Hosts content in a templated scroll viewer and adds middle-button drag panning, Ctrl+wheel zoom
 * through a scale transform, and an animated vertical scroll that brings a descendant element into
 * view. A zoom step rescales the vertical offset at once and sets a flag. The content presenter's
 * next size change then rescales the offset again from the measured height ratio, so the point at
 * the viewport's vertical centre stays in place. Drag state is the last drag point, which is set
 * only between a middle press inside the viewport and its release. Callers learn of zoom,
 * viewport-width and content-height changes through three events.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ReactiveUI;
using UI.AttachedProperties;

namespace UI.Controls;

/// <summary>
/// The template must supply these parts: OnApplyTemplate dereferences the scroll viewer and
/// presenter without checks, and zooming skips scaling when the transform is absent.
/// </summary>
[TemplatePart(Name = ScrollViewerPartName, Type = typeof(ScrollViewer))]
[TemplatePart(Name = ContentPresenterPartName, Type = typeof(ContentPresenter))]
[TemplatePart(Name = ContentScaleTransformPartName, Type = typeof(ScaleTransform))]
public class ScrollDragZoomPanel : ContentControl
{
    // ReSharper disable once MemberCanBePrivate.Global
    public double MinZoomLevel { get; set; } = 0.2;
    // ReSharper disable once MemberCanBePrivate.Global
    public double MaxZoomLevel { get; set; } = 2;

    private const string ScrollViewerPartName = "PART_ScrollViewer";
    private const string ContentPresenterPartName = "PART_ContentPresenter";
    private const string ContentScaleTransformPartName = "PART_ContentScaleTransform";

    private ScrollViewer? _scrollViewer;
    private ContentPresenter? _contentPresenter;
    private ScaleTransform? _contentScaleTransform;

    /// <summary>
    /// Current scale: it starts at 1 and moves in steps of 0.1, kept within MinZoomLevel and
    /// MaxZoomLevel.
    /// </summary>
    private double _zoomLevel = 1;
    /// <summary>
    /// Scale before the latest step, used for the old-to-new ratio in
    /// AlignScrollVerticalOffsetAfterZoom.
    /// </summary>
    private double _previousZoomLevel = 1;
    /// <summary>
    /// Offset chosen right after a zoom step, reused as the base when the content's size change
    /// arrives.
    /// </summary>
    private double _scrollVerticalOffsetAfterZoom;
    /// <summary>
    /// Last width reported through ViewportWidthChanged, so a repeat of the same width is dropped.
    /// </summary>
    private double _previousViewportWidth;

    /// <summary>
    /// Pointer position at the previous drag step, relative to the scroll viewer; null when no
    /// middle-button drag is in progress.
    /// </summary>
    private Point? _lastDragPoint;

    /// <summary>
    /// Set by a zoom step and cleared by the next content size change, so only a resize that
    /// follows zooming adjusts the offset.
    /// </summary>
    private bool _isZoomLevelChangedBeforeContentResize;
    /// <summary>
    /// Built once; BringChildItemIntoView rewrites both key frame values before each run.
    /// </summary>
    private readonly DoubleAnimationUsingKeyFrames _scrollAnimation;

    public ScrollBarVisibility HorizontalScrollBarVisibility
    {
        get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
        set => SetValue(HorizontalScrollBarVisibilityProperty, value);
    }

    public ScrollBarVisibility VerticalScrollBarVisibility
    {
        get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
        set => SetValue(VerticalScrollBarVisibilityProperty, value);
    }

    // ReSharper disable once MemberCanBePrivate.Global
    internal ScrollViewer? ScrollViewer => _scrollViewer;

    // ReSharper disable once MemberCanBePrivate.Global
    internal double ZoomLevel => _zoomLevel;
    public event Action? ZoomLevelChanged;

    public event Action? ViewportWidthChanged;

    public event Action? ContentHeightChanged;

    public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty;
    public static readonly DependencyProperty VerticalScrollBarVisibilityProperty;

    public ScrollDragZoomPanel()
    {
        // A 0 ms frame pinned to the start offset, then a 300 ms frame whose spline moves fast
        // early and settles slowly.
        _scrollAnimation = new DoubleAnimationUsingKeyFrames
        {
            KeyFrames = new DoubleKeyFrameCollection
            {
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0)),
                    KeySpline = new KeySpline(0, 0, 1, 1)
                },
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300)),
                    KeySpline = new KeySpline(
                        0.25, 1,
                        0.05, 1)
                }
            }
        };
    }

    static ScrollDragZoomPanel()
    {
        HorizontalScrollBarVisibilityProperty = DependencyProperty.Register(
            nameof(HorizontalScrollBarVisibility),
            typeof(ScrollBarVisibility),
            typeof(ScrollDragZoomPanel),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled));

        VerticalScrollBarVisibilityProperty = DependencyProperty.Register(
            nameof(VerticalScrollBarVisibility),
            typeof(ScrollBarVisibility),
            typeof(ScrollDragZoomPanel),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled));

        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(ScrollDragZoomPanel), new FrameworkPropertyMetadata(typeof(ScrollDragZoomPanel)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _scrollViewer = GetTemplateChild(ScrollViewerPartName) as ScrollViewer;
        _contentPresenter = GetTemplateChild(ContentPresenterPartName) as ContentPresenter;
        _contentScaleTransform = GetTemplateChild(ContentScaleTransformPartName) as ScaleTransform;

        _scrollViewer!.PreviewMouseUp += HandleScrollViewerMouseUp;
        _scrollViewer.PreviewMouseWheel += HandleScrollViewerPreviewMouseWheel;
        _scrollViewer.PreviewMouseDown += HandleScrollViewerPreviewMouseDown;
        _scrollViewer.MouseMove += HandleScrollViewerMouseMove;

        _contentPresenter!.SizeChanged += HandleContentSizeChanged;

        // Widths seen while the main window is minimized are neither reported nor stored, so
        // restoring to the earlier width reports nothing.
        _scrollViewer
            .WhenAnyValue(x => x.ViewportWidth)
            .Where(_ => Application.Current.MainWindow.WindowState != WindowState.Minimized)
            .Where(x => x != _previousViewportWidth)
            .Subscribe(viewportWidth =>
            {
                _previousViewportWidth = viewportWidth;
                ViewportWidthChanged?.Invoke();
            });

        // WhenAnyValue also emits the current height on subscribe, so this event fires once as
        // soon as the template is applied.
        _contentPresenter
            .WhenAnyValue(x => x.ActualHeight)
            .Subscribe(_ => ContentHeightChanged?.Invoke());
    }

    // ReSharper disable once UnusedParameter.Local
    private void HandleScrollViewerMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (_scrollViewer == null)
        {
            return;
        }

        // Only the middle button's release ends a drag; releasing other buttons leaves the drag
        // state alone.
        if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Released)
        {
            _scrollViewer.Cursor = Cursors.Arrow;
            _scrollViewer.ReleaseMouseCapture();
            _lastDragPoint = null;
        }
    }

    private void HandleScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Every wheel event first stops any bring-into-view animation and re-seeds the wrapper
        // property with the viewer's real offset, so a running animation cannot fight the wheel
        // scroll.
        _scrollViewer?.BeginAnimation(ScrollViewerAttachedProperties.VerticalOffsetWrapperProperty, null);
        _scrollViewer?.SetValue(ScrollViewerAttachedProperties.VerticalOffsetWrapperProperty, _scrollViewer.VerticalOffset);

        // Only the left Ctrl key zooms; the event is then marked handled so the viewer does not
        // also scroll.
        if (Keyboard.IsKeyDown(Key.LeftCtrl))
        {
            ZoomContent(e.Delta);
            e.Handled = true;
            ZoomLevelChanged?.Invoke();
        }
    }

    // ReSharper disable once UnusedParameter.Local
    private void HandleScrollViewerPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed && _scrollViewer != null)
        {
            var mousePosition = e.GetPosition(_scrollViewer);
            
            // Points past the viewport width or height lie over the scroll bars, so a press there
            // starts no drag.
            if (mousePosition.X <= _scrollViewer.ViewportWidth && mousePosition.Y < _scrollViewer.ViewportHeight)
            {
                _scrollViewer.Cursor = Cursors.SizeAll;
                _lastDragPoint = mousePosition;
                // Capture keeps MouseMove and the release arriving even after the pointer leaves
                // the viewer.
                Mouse.Capture(_scrollViewer);
            }
        }
    }

    // ReSharper disable once UnusedParameter.Local
    private void HandleScrollViewerMouseMove(object sender, MouseEventArgs e)
    {
        if (_lastDragPoint.HasValue)
        {
            var posNow = e.GetPosition(_scrollViewer);

            var deltaX = posNow.X - _lastDragPoint.Value.X;
            var deltaY = posNow.Y - _lastDragPoint.Value.Y;

            // Storing the new point makes each step relative to the previous event, not to the
            // press point.
            _lastDragPoint = posNow;

            // Offsets move opposite to the pointer so the content follows it: dragging 10 px right
            // and 4 px down lowers the offsets by 10 and 4.
            _scrollViewer?.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset - deltaX);
            _scrollViewer?.ScrollToVerticalOffset(_scrollViewer.VerticalOffset - deltaY);
        }
    }

    // ReSharper disable once UnusedParameter.Local
    private void HandleContentSizeChanged(object sender, SizeChangedEventArgs e)
    {
        AlignScrollVerticalOffsetAfterContentResize(e.NewSize, e.PreviousSize);
    }

    private void ZoomContent(double mouseWheelDelta)
    {
        _previousZoomLevel = _zoomLevel;

        // Only the sign of the delta matters: a positive delta at 1.0 gives 1.1 and a negative one
        // gives 0.9. A zero delta leaves the level unchanged but still realigns the offset.
        if (_zoomLevel < MaxZoomLevel && mouseWheelDelta > 0)
        {
            _zoomLevel += 0.1;
        }
        else if (MinZoomLevel < _zoomLevel && mouseWheelDelta < 0)
        {
            _zoomLevel += -0.1;
        }
        
        // The guards compare before stepping, and repeated 0.1 steps carry floating-point error,
        // so a level just under a limit can step slightly past it; clamping pulls it back.
        _zoomLevel = Math.Clamp(_zoomLevel, MinZoomLevel, MaxZoomLevel);

        if (_contentScaleTransform != null)
        {
            _contentScaleTransform.ScaleX = _zoomLevel;
            _contentScaleTransform.ScaleY = _zoomLevel;
        }

        AlignScrollVerticalOffsetAfterZoom();
    }

    private void AlignScrollVerticalOffsetAfterZoom()
    {
        if (_scrollViewer == null)
        {
            return;
        }

        // Keeps the point under the viewport's vertical centre in place: with offset 100, viewport
        // height 400 and zoom going from 1.0 to 1.1, (100 + 200) × 1.1 − 200 = 130.
        _scrollVerticalOffsetAfterZoom = (_scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight / 2)
            * Math.Abs(_zoomLevel / _previousZoomLevel)
            - _scrollViewer.ViewportHeight / 2;
        _scrollViewer.ScrollToVerticalOffset(_scrollVerticalOffsetAfterZoom);
        _isZoomLevelChangedBeforeContentResize = true;
    }

    private void AlignScrollVerticalOffsetAfterContentResize(Size contentNewSize, Size contentPreviousSize)
    {
        // A resize that no zoom step preceded, such as a content change, leaves the offset alone.
        if (!_isZoomLevelChangedBeforeContentResize)
        {
            return;
        }

        // At offset 0 the view stays pinned to the top.
        if (_scrollViewer != null && _scrollViewer.VerticalOffset > 0)
        {
            // Same centre-keeping formula, now based on the zoom-time offset and the measured
            // height ratio: with 130 stored, viewport 400 and height 1000 to 1100, (130 + 200) ×
            // 1.1 − 200 = 163.
            var scrollVerticalOffset = (_scrollVerticalOffsetAfterZoom + _scrollViewer.ViewportHeight / 2)
                * Math.Abs(contentNewSize.Height / contentPreviousSize.Height)
                - _scrollViewer.ViewportHeight / 2;
            _scrollViewer.ScrollToVerticalOffset(scrollVerticalOffset);
        }

        // Cleared even when no scroll happened, so one zoom step drives at most one resize
        // correction.
        _isZoomLevelChangedBeforeContentResize = false;
    }

    /// <summary>
    /// Scrolls only when the element's top edge is above the viewport or below its bottom. An
    /// element whose top is visible stays where it is, even if its lower part is cut off.
    /// </summary>
    internal void BringChildItemIntoView(FrameworkElement element)
    {
        var maybeElementRect = GetElementBoundingBox(element);

        if (maybeElementRect == null || _scrollViewer == null)
        {
            return;
        }

        var elementRect = maybeElementRect.Value;

        if (elementRect.Y < 0 || elementRect.Y > _scrollViewer.ViewportHeight)
        {
            // Puts the element's top 1 px below the viewport top: offset 500 with the element top
            // at −120 gives 379.
            var newScrollPosition = _scrollViewer.VerticalOffset + elementRect.Y - 1;

            var maxScrollOffset = _scrollViewer.ExtentHeight - _scrollViewer.ViewportHeight;

            // A negative maximum means the content is shorter than the viewport, so the target
            // becomes 0; otherwise the target is clamped to the reachable range.
            newScrollPosition = maxScrollOffset switch
            {
                < 0 => 0,
                _ => Math.Clamp(newScrollPosition, 0, maxScrollOffset)
            };

            _scrollAnimation.KeyFrames[0].Value = _scrollViewer.VerticalOffset;
            _scrollAnimation.KeyFrames[1].Value = newScrollPosition;

            // Animates the attached wrapper property rather than VerticalOffset itself; the next
            // wheel event cancels this animation.
            _scrollViewer.BeginAnimation(ScrollViewerAttachedProperties.VerticalOffsetWrapperProperty, _scrollAnimation);
        }
    }

    /// <summary>
    /// Returns null for an element that is not a visual descendant, since TransformToAncestor would
    /// throw for it.
    /// </summary>
    private Rect? GetElementBoundingBox(FrameworkElement element)
    {
        if (!IsAncestorOf(element))
        {
            return null;
        }

        var topLeft = element.TransformToAncestor(this).Transform(new Point(0, 0));

        // Position includes any scaling between panel and element, but width and height are the
        // element's unscaled ActualWidth and ActualHeight; the caller uses only Y.
        return new Rect(topLeft.X, topLeft.Y, element.ActualWidth, element.ActualHeight);
    }
}
