/*
 * Pans content with a middle-button drag and zooms it with left Ctrl plus the mouse wheel.
 * scrollViewer_Loaded takes the ScrollViewer and ScaleTransform from the template and attaches
 * every mouse, scroll and size handler; scrollViewer_Unloaded detaches them. The internal
 * properties read the ScrollViewer, so they need the load handler to have run. Zoom steps of 0.1
 * within MinZoomLevel and MaxZoomLevel keep the view's vertical center in place, storing that
 * offset for the content size handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace UI.Controls
{
    [Obsolete("Использовать: ScrollDragZoomPanel")]
    public partial class ScrollDragZoomControl : UserControl
    {
        /// <summary>
        /// Vertical offset chosen at the last zoom; HandleContentSizeChanged rescales it when the
        /// content resizes.
        /// </summary>
        private double _zoomOffset;
        private double _zoomLevel = 1.0;
        private ScaleTransform _scaleTransform;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Non-null only during a middle-button drag; holds the last pointer position relative to
        /// the ScrollViewer.
        /// </summary>
        private Point? lastDragPoint;


        public ScrollDragZoomControl()
        {
            InitializeComponent();
        }


        public double MinZoomLevel { get; set; } = 0.2;

        public double MaxZoomLevel { get; set; } = 2.0;



        internal event EventHandler<ScrollChangedEventArgs> ScrollChanged;

        internal double HorizontalOffset
        {
            get => _scrollViewer.HorizontalOffset;
        }

        internal double ViewportWidth
        {
            get => _scrollViewer.ViewportWidth;
        }

        internal ScrollViewer ScrollViewer
        {
            get => _scrollViewer;
        }

        internal double ZoomLevel
        {
            get => _zoomLevel;
        }


        internal event Action ZoomLevelChanged;


        private void scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            _scaleTransform = (ScaleTransform)Template.FindName("scaleTransform", this);
            _scrollViewer = (ScrollViewer)Template.FindName("scrollViewer", this);

            // Physical scrolling keeps offsets in pixel units, which the drag and zoom arithmetic
            // assumes.
            _scrollViewer.CanContentScroll = false;

            _scrollViewer.MouseUp += OnMouseUp;
            // OnMouseUp runs for both the tunneling and bubbling event; a second call only resets
            // cursor, capture and drag point again.
            _scrollViewer.PreviewMouseUp += OnMouseUp;
            _scrollViewer.PreviewMouseWheel += OnPreviewMouseWheel;
            _scrollViewer.PreviewMouseDown += OnMouseDown;
            _scrollViewer.MouseMove += OnMouseMove;

            _scrollViewer.ScrollChanged += HandleScrollViewerScrollChanged;

            (_scrollViewer.Content as FrameworkElement).SizeChanged += HandleContentSizeChanged;
        }

        private void scrollViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_scrollViewer is null)
            {
                return;
            }

            _scrollViewer.MouseUp -= OnMouseUp;
            _scrollViewer.PreviewMouseUp -= OnMouseUp;
            _scrollViewer.PreviewMouseWheel -= OnPreviewMouseWheel;
            _scrollViewer.PreviewMouseDown -= OnMouseDown;
            _scrollViewer.MouseMove -= OnMouseMove;

            _scrollViewer.ScrollChanged -= HandleScrollViewerScrollChanged;

            if (_scrollViewer.Content is FrameworkElement content)
            {
                content.SizeChanged -= HandleContentSizeChanged;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (lastDragPoint.HasValue)
            {
                Point posNow = e.GetPosition(_scrollViewer);

                // Scrolling against the pointer delta makes content follow the pointer: moving 10
                // px right lowers HorizontalOffset by 10.
                double dX = posNow.X - lastDragPoint.Value.X;
                double dY = posNow.Y - lastDragPoint.Value.Y;

                lastDragPoint = posNow;

                _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset - dX);
                _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset - dY);
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
            {
                var position = e.GetPosition(_scrollViewer);
                if (position.X <= _scrollViewer.ViewportWidth && position.Y < _scrollViewer.ViewportHeight) //make sure we still can use the scrollbars
                {
                    _scrollViewer.Cursor = Cursors.SizeAll;
                    lastDragPoint = position;
                    // Capture keeps move and release events reaching the ScrollViewer if the
                    // pointer leaves it mid-drag.
                    Mouse.Capture(_scrollViewer);
                }
            }
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                var prevZoomLevel = _zoomLevel;
                var actualHeight = (Content as FrameworkElement).ActualHeight;
                var zoomFactor = 0.0;

                // Each wheel event changes the level by 0.1 whatever the size of Delta, and only
                // while below the maximum or above the minimum.
                if (_zoomLevel < MaxZoomLevel && e.Delta > 0)
                {
                    zoomFactor = 0.1;
                    _zoomLevel += zoomFactor;
                }
                else if (MinZoomLevel < _zoomLevel && e.Delta < 0)
                {
                    zoomFactor = -0.1;
                    _zoomLevel += zoomFactor;
                }

                // Catches steps that overshoot: from 0.25 with a 0.2 minimum, stepping down gives
                // 0.15, clamped to 0.2.
                _zoomLevel = Math.Clamp(_zoomLevel, MinZoomLevel, MaxZoomLevel);

                _scaleTransform.ScaleX = _zoomLevel;
                _scaleTransform.ScaleY = _zoomLevel;

                // Scales the offset of the viewport center by the zoom ratio and subtracts half
                // the viewport: offset 100 and viewport 400 put the center at 300, and zooming 1.0
                // to 1.1 gives 330 - 200 = 130.
                _zoomOffset = ((_scrollViewer.VerticalOffset + (_scrollViewer.ViewportHeight / 2)) * Math.Abs(_zoomLevel / prevZoomLevel)) - _scrollViewer.ViewportHeight / 2;
                _scrollViewer.ScrollToVerticalOffset(_zoomOffset);

                // Marking the event handled keeps the ScrollViewer from also scrolling on it.
                e.Handled = true;

                // Raised after every Ctrl+wheel event, including ones at a limit where the level
                // did not change.
                ZoomLevelChanged?.Invoke();
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Released)
            {
                _scrollViewer.Cursor = Cursors.Arrow;
                _scrollViewer.ReleaseMouseCapture();
                lastDragPoint = null;
            }
        }

        private void HandleScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollChanged?.Invoke(this, e);
        }

        private void HandleContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_scrollViewer.VerticalOffset > 0) //maintaining the verticalOffset(scroll down)
            {
                // Rescales the stored zoom offset by the content's height ratio, again around the
                // center: offset 130, viewport 400 and height 1000 to 1200 give (130 + 200) * 1.2
                // - 200 = 196.
                var verticalOffset = ((_zoomOffset + (_scrollViewer.ViewportHeight / 2)) * Math.Abs(e.NewSize.Height / e.PreviousSize.Height)) - _scrollViewer.ViewportHeight / 2;
                _scrollViewer.ScrollToVerticalOffset(verticalOffset);
            }
        }
    }
}
