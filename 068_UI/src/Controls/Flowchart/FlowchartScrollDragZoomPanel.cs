/*
 * Hosts flowchart content in a ScrollViewer and lets the user pan it by dragging with a configured
 * mouse button and zoom it with Ctrl and the mouse wheel. The template's content presenter carries
 * a scale-then-translate render transform. Render transforms do not affect layout, so drags,
 * zooms, margin changes and content resizes also set the root panel's Width and Height, keeping
 * the scroll extent over the moved content, and most of them also move the scroll offsets so the
 * view does not jump. _zoomLevel, the translate transform, the root panel size and the scroll
 * offsets are shared state that these paths read and rewrite together. Until OnApplyTemplate has
 * found the parts and built the transforms, the handlers stop at their null guards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using VALVINOR.Extensions;
using ReactiveUI;
using Splat;
using UI.AttachedProperties;
using UI.Flowchart.Models;
using UI.Interfaces;

namespace UI.Controls.Flowchart;

[TemplatePart(Name = ScrollViewerPartName, Type = typeof(ScrollViewer))]
[TemplatePart(Name = RootPanelPartName, Type = typeof(Panel))]
[TemplatePart(Name = ContentBorderPartName, Type = typeof(Border))]
[TemplatePart(Name = ContentPresenterPartName, Type = typeof(ContentPresenter))]
public sealed class FlowchartScrollDragZoomPanel : ContentControl
{
    /// <summary>
    /// Template parts looked up in OnApplyTemplate; each lookup uses an as cast, so a missing or
    /// mistyped part leaves its field null and the code that uses it returns early.
    /// </summary>
    private const string ScrollViewerPartName = "PART_ScrollViewer";
    private const string RootPanelPartName = "PART_RootPanel";
    private const string ContentBorderPartName = "PART_ContentBorder";
    private const string ContentPresenterPartName = "PART_ContentPresenter";
    /// <summary>
    /// These two names are looked up inside the ScrollViewer's own template, not in this control's
    /// template.
    /// </summary>
    private const string VerticalScrollBarPartName = "PART_VerticalScrollBar";
    private const string HorizontalScrollBarPartName = "PART_HorizontalScrollBar";
    /// <summary>
    /// Gap in pixels that BringBoundsIntoView leaves between the target bounds and the viewport
    /// edge it scrolls to.
    /// </summary>
    private const double BringBoundsIntoViewOffset = 20d;

    private ScrollViewer _scrollViewer;
    private Panel _rootPanel;
    private Border _contentBorder;
    private ContentPresenter _contentPresenter;
    private ScrollBar _verticalScrollBar;
    private ScrollBar _horizontalScrollBar;
    /// <summary>
    /// Created by InitTransforms and null until then; ContentXOffset and ContentYOffset report 0
    /// while they are null.
    /// </summary>
    private ScaleTransform _contentScaleTransform;
    private TranslateTransform _contentTranslateTransform;
    /// <summary>
    /// The starting zoom is read from the settings through Splat's locator once, when this instance
    /// is constructed; after that only Zoom changes it, and nothing here writes it back to the
    /// settings.
    /// </summary>
    private double _zoomLevel = Locator.Current.GetRequiredService<IUiSettings>().ScriptDocumentScale;
    /// <summary>
    /// Press point in scaled pixels from the presenter's origin, plus the size of any negative
    /// translate; Drag subtracts it from each move position so the content follows the cursor from
    /// where it was grabbed.
    /// </summary>
    private Point _dragButtonDownPos;
    /// <summary>
    /// True while Ctrl is held in the window; wheel events zoom only while it is set.
    /// </summary>
    private bool _isZooming = false;
    /// <summary>
    /// Window the key handlers were attached to, kept so they are detached from that same window.
    /// </summary>
    private Window _keyWindow;

    /// <summary>
    /// Reused by every BringBoundsIntoView call, which rewrites both keyframe values before
    /// starting it.
    /// </summary>
    private readonly DoubleAnimationUsingKeyFrames _horizontalOffsetAnimation;
    private readonly DoubleAnimationUsingKeyFrames _verticalOffsetAnimation;

    public FlowchartScrollDragZoomPanel()
    {
        // The first keyframe at 0 ms fixes the start value at the current offset; the second
        // reaches the target after 300 ms along a spline whose control points both have y 1, so
        // the offset moves quickly at first and slows into the target.
        _horizontalOffsetAnimation = new DoubleAnimationUsingKeyFrames
        {
            KeyFrames = new DoubleKeyFrameCollection
            {
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0)),
                    KeySpline = new KeySpline
                    {
                        ControlPoint1 = new Point(0, 0),
                        ControlPoint2 = new Point(1, 1)
                    }
                },
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300)),
                    KeySpline = new KeySpline
                    {
                        ControlPoint1 = new Point(0.25, 1),
                        ControlPoint2 = new Point(0.05, 1)
                    }
                }
            }
        };
        
        // Same timing and curve as the horizontal animation, applied to the vertical offset.
        _verticalOffsetAnimation = new DoubleAnimationUsingKeyFrames
        {
            KeyFrames = new DoubleKeyFrameCollection
            {
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0)),
                    KeySpline = new KeySpline
                    {
                        ControlPoint1 = new Point(0, 0),
                        ControlPoint2 = new Point(1, 1)
                    }
                },
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300)),
                    KeySpline = new KeySpline
                    {
                        ControlPoint1 = new Point(0.25, 1),
                        ControlPoint2 = new Point(0.05, 1)
                    }
                }
            }
        };

        // The tunnelling PreviewMouseDown reaches this control before its children, so a child
        // that handles MouseDown does not stop a drag from starting; move and release then arrive
        // through mouse capture.
        PreviewMouseDown += HandlePreviewMouseDown;
        MouseUp += HandleMouseUp;
        MouseMove += HandleMouseMove;
        // The window key handlers follow the control's time in the visual tree; when it is loaded
        // again they attach to whatever window then contains it.
        Loaded += (_, _) => AttachWindowKeyHandlers();
        Unloaded += (_, _) => DetachWindowKeyHandlers();
        
        // WhenAnyValue also emits the current value when subscribed; at construction the template
        // parts are still null, so those first calls stop at the handlers' guards.
        this.WhenAnyValue(x => x.ContentLeftMargin)
            .Subscribe(_ => this.HandleContentNegativeLeftChanged());
        this.WhenAnyValue(x => x.ContentTopMargin)
            .Subscribe(_ => this.HandleContentNegativeTopChanged());
    }

    #region Dependency Properties

    /// <summary>
    /// Defaults: scrollbars disabled, zoom from 0.2 to 2.0 in steps of 0.1, dragging with the
    /// middle button or XButton1 while showing the grab cursor.
    /// </summary>
    public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
        DependencyProperty.Register(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled));

    public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
        DependencyProperty.Register(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(ScrollBarVisibility.Disabled));

    public static readonly DependencyProperty MinZoomLevelProperty =
        DependencyProperty.Register(nameof(MinZoomLevel), typeof(double), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(0.2d));

    public static readonly DependencyProperty MaxZoomLevelProperty =
        DependencyProperty.Register(nameof(MaxZoomLevel), typeof(double), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(2.0d));

    public static readonly DependencyProperty ZoomStepProperty =
        DependencyProperty.Register(nameof(ZoomStep), typeof(double), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(0.1d));

    public static readonly DependencyProperty DragButtonProperty =
        DependencyProperty.Register(nameof(DragButton), typeof(MouseButton), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(MouseButton.Middle));

    public static readonly DependencyProperty SecondaryDragButtonProperty =
        DependencyProperty.Register(nameof(SecondaryDragButton), typeof(MouseButton), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(MouseButton.XButton1));

    public static readonly DependencyProperty DragCursorProperty =
        DependencyProperty.Register(nameof(DragCursor), typeof(Cursor), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(CustomCursors.GrabCursor));

    /// <summary>
    /// IsDragging is read-only from outside; only the private setter writes it through this key.
    /// </summary>
    public static readonly DependencyPropertyKey IsDraggingPropertyKey =
        DependencyProperty.RegisterReadOnly(nameof(IsDragging), typeof(bool), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Unscaled extra space on the left of the presenter's origin. The code places its edge at
    /// translate X plus ContentLeftMargin times zoom, and uses its absolute value times zoom as the
    /// translate that puts that edge at the root panel's left, so a value of zero or less extends
    /// the content leftward.
    /// </summary>
    public static readonly DependencyProperty ContentLeftMarginProperty =
        DependencyProperty.Register(nameof(ContentLeftMargin), typeof(double), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(0d));

    /// <summary>
    /// Top counterpart of ContentLeftMargin, used the same way on the vertical axis.
    /// </summary>
    public static readonly DependencyProperty ContentTopMarginProperty =
        DependencyProperty.Register(nameof(ContentTopMargin), typeof(double), typeof(FlowchartScrollDragZoomPanel),
            new FrameworkPropertyMetadata(0d));

    public ScrollBarVisibility HorizontalScrollBarVisibility
    {
        get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
        set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
    }

    public ScrollBarVisibility VerticalScrollBarVisibility
    {
        get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
        set { SetValue(VerticalScrollBarVisibilityProperty, value); }
    }

    public double MinZoomLevel
    {
        get { return (double)GetValue(MinZoomLevelProperty); }
        set { SetValue(MinZoomLevelProperty, value); }
    }

    public double MaxZoomLevel
    {
        get { return (double)GetValue(MaxZoomLevelProperty); }
        set { SetValue(MaxZoomLevelProperty, value); }
    }

    public double ZoomStep
    {
        get { return (double)GetValue(ZoomStepProperty); }
        set { SetValue(ZoomStepProperty, value); }
    }

    public MouseButton DragButton
    {
        get { return (MouseButton)GetValue(DragButtonProperty); }
        set { SetValue(DragButtonProperty, value); }
    }

    public MouseButton SecondaryDragButton
    {
        get => (MouseButton)GetValue(SecondaryDragButtonProperty);
        set => SetValue(SecondaryDragButtonProperty, value);
    }

    public Cursor DragCursor
    {
        get { return (Cursor)GetValue(DragCursorProperty); }
        set { SetValue(DragCursorProperty, value); }
    }

    public bool IsDragging
    {
        get => (bool)GetValue(IsDraggingPropertyKey.DependencyProperty);
        private set => SetValue(IsDraggingPropertyKey, value);
    }
    
    /// <summary>
    /// True from a press to a release on either scrollbar; a plain property that raises no change
    /// notification.
    /// </summary>
    public bool IsScrolling { get; private set; }

    public double ContentLeftMargin
    {
        get { return (double)GetValue(ContentLeftMarginProperty); }
        set { SetValue(ContentLeftMarginProperty, value); }
    }

    public double ContentTopMargin
    {
        get { return (double)GetValue(ContentTopMarginProperty); }
        set { SetValue(ContentTopMarginProperty, value); }
    }

    #endregion

    #region Public

    public double ZoomLevel => _zoomLevel;
    public double ContentXOffset => _contentTranslateTransform?.X ?? 0d;
    public double ContentYOffset => _contentTranslateTransform?.Y ?? 0d;
    public ScrollViewer ScrollViewer => _scrollViewer;

    public event EventHandler ScrollZoomDragSizeChanged;
        
    #endregion

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Any of these may be null if the template lacks the part; everything below checks before
        // use.
        _scrollViewer = GetTemplateChild(ScrollViewerPartName) as ScrollViewer;
        _rootPanel = GetTemplateChild(RootPanelPartName) as Panel;
        _contentBorder = GetTemplateChild(ContentBorderPartName) as Border;
        _contentPresenter = GetTemplateChild(ContentPresenterPartName) as ContentPresenter;

        // Applying the ScrollViewer's template first creates its scrollbar parts, so FindName
        // finds them now instead of returning null.
        _scrollViewer?.ApplyTemplate();
        _verticalScrollBar = _scrollViewer?.Template.FindName(VerticalScrollBarPartName, _scrollViewer) as ScrollBar;
        _horizontalScrollBar = _scrollViewer?.Template.FindName(HorizontalScrollBarPartName, _scrollViewer) as ScrollBar;

        // Wheel events are taken in preview so a Ctrl-wheel zoom can be marked handled before the
        // ScrollViewer scrolls.
        if (_scrollViewer != null)
        {
            _scrollViewer.PreviewMouseWheel += HandleScrollViewerPreviewMouseWheel;
            _scrollViewer.ScrollChanged += HandleScrollViewerScrollChanged;
        }

        if (_verticalScrollBar != null)
        {
            _verticalScrollBar.PreviewMouseDown += HandleScrollBarMouseDown;
            _verticalScrollBar.PreviewMouseUp += HandleScrollBarMouseUp;
        }
        
        if (_horizontalScrollBar != null)
        {
            _horizontalScrollBar.PreviewMouseDown += HandleScrollBarMouseDown;
            _horizontalScrollBar.PreviewMouseUp += HandleScrollBarMouseUp;
        }
        
        // InitTransforms does nothing without a content presenter, which leaves drag, zoom and the
        // layout handlers inactive.
        InitTransforms();
        
        // Ctrl is tracked on the whole window, so wheel zoom works whatever element has focus.
        // The handlers are attached when the template is applied or the control is loaded, and
        // detached when it is unloaded.
        AttachWindowKeyHandlers();
    }

    /// <summary>
    /// Detaching first stops a second call, from OnApplyTemplate and then Loaded, from subscribing
    /// twice. Window.GetWindow returns null while the control is not inside a Window, and then no
    /// handler is attached.
    /// </summary>
    private void AttachWindowKeyHandlers()
    {
        DetachWindowKeyHandlers();
        _keyWindow = Window.GetWindow(this);
        if (_keyWindow == null)
            return;
        _keyWindow.KeyDown += HandleKeyDown;
        _keyWindow.KeyUp += HandleKeyUp;
    }

    /// <summary>
    /// Clearing _isZooming keeps a Ctrl held while the control leaves the window from leaving wheel
    /// zoom switched on, since the matching KeyUp would no longer reach this control.
    /// </summary>
    private void DetachWindowKeyHandlers()
    {
        if (_keyWindow == null)
            return;
        _keyWindow.KeyDown -= HandleKeyDown;
        _keyWindow.KeyUp -= HandleKeyUp;
        _keyWindow = null;
        _isZooming = false;
    }
    
    /// <summary>
    /// Keys the default style to this type, so the template that supplies the PART_ elements comes
    /// from the theme style for this control.
    /// </summary>
    static FlowchartScrollDragZoomPanel()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(FlowchartScrollDragZoomPanel), new FrameworkPropertyMetadata(typeof(FlowchartScrollDragZoomPanel)));
    }

    /// <summary>
    /// Scale comes before translate in the group, so the translation is applied after scaling and
    /// is measured in root-panel pixels, not content units. Each call builds fresh transforms
    /// starting from the current _zoomLevel and replaces the presenter's RenderTransform.
    /// </summary>
    private void InitTransforms()
    {
        if (_contentPresenter == null)
            return;

        var contentTransformGroup = new TransformGroup();

        _contentScaleTransform = new ScaleTransform();
        _contentTranslateTransform = new TranslateTransform();

        _contentScaleTransform.ScaleX = _zoomLevel;
        _contentScaleTransform.ScaleY = _zoomLevel;
        contentTransformGroup.Children.Add(_contentScaleTransform);
        contentTransformGroup.Children.Add(_contentTranslateTransform);
        _contentPresenter.RenderTransform = contentTransformGroup;
        // Scaling about the top-left corner keeps the presenter's origin fixed, which the drag,
        // zoom and border arithmetic all assume.
        _contentPresenter.RenderTransformOrigin = new(0.0, 0.0);

        // Lets the root panel grow when the content itself changes size.
        _contentPresenter.SizeChanged += HandleContentPanelSizeChanged;
    }

    private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (_contentTranslateTransform == null)
            return;
            
        if (e.ChangedButton == DragButton || e.ChangedButton == SecondaryDragButton)
        {
            // GetPosition relative to the presenter gives its local, untransformed coordinates, so
            // multiplying by _zoomLevel gives scaled pixels. Example: local x 100 at zoom 1.5
            // gives 150 with translate X 20, and 170 with translate X -20, because only a negative
            // translate is subtracted.
            var mouseButtonDownPos = e.GetPosition(_contentPresenter);

            _dragButtonDownPos = new Point(mouseButtonDownPos.X * _zoomLevel - Math.Min(_contentTranslateTransform.X, 0d),
                                           mouseButtonDownPos.Y * _zoomLevel - Math.Min(_contentTranslateTransform.Y, 0d));
            IsDragging = true;
            Cursor = DragCursor;                
            // Capture keeps move and release events coming to this control when the cursor leaves
            // it mid-drag.
            CaptureMouse();
        }        
    }

    private void HandleMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Only the buttons that can start a drag end it; releases of other buttons are ignored.
        if (e.ChangedButton == DragButton || e.ChangedButton == SecondaryDragButton)
        {
            IsDragging = false;
            Cursor = Cursors.Arrow;
            ReleaseMouseCapture();
        }
    }

    private void HandleMouseMove(object sender, MouseEventArgs e)
    {
        if (!IsDragging)
            return;
        
        // Move positions are taken relative to the ScrollViewer while the press point was relative
        // to the presenter; Drag combines the two.
        var mousePos = e.GetPosition(_scrollViewer);
        Drag(mousePos);

        ScrollZoomDragSizeChanged?.Invoke(this, EventArgs.Empty);
    }
    
    private void HandleKeyDown(object sender, KeyEventArgs e)
    {
        // The key event is not marked handled, so other handlers in the window still see the Ctrl
        // press.
        if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
        {
            this._isZooming = true;
        }
    }
    
    private void HandleKeyUp(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
        {
            this._isZooming = false;
        }
    }

    /// <summary>
    /// Without Ctrl the event is left alone and the ScrollViewer scrolls normally; with Ctrl it is
    /// marked handled, so the wheel zooms instead of also scrolling.
    /// </summary>
    private void HandleScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (!_isZooming)
            return;
        
        // Presenter-local point under the cursor; Zoom keeps this point where it was on screen.
        var mousePos = e.GetPosition(_contentPresenter);
        
        Zoom(e.Delta, mousePos);
        
        ScrollZoomDragSizeChanged?.Invoke(this, EventArgs.Empty);
        
        e.Handled = true;
    }

    private void HandleScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // HandleMouseMove already raises the event for each drag step, and the drag's own offset
        // changes would raise it a second time.
        if (IsDragging)
            return;
        
        ScrollZoomDragSizeChanged?.Invoke(this, EventArgs.Empty);
    }
    
    private void HandleScrollBarMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Set by the preview press on either scrollbar and cleared by the preview release on
        // either.
        IsScrolling = true;
    }
    
    private void HandleScrollBarMouseUp(object sender, MouseButtonEventArgs e)
    {
        IsScrolling = false;
    }
    
    /// <summary>
    /// Grows the root panel to reach the presenter's scaled right and bottom edges but never
    /// shrinks it below its current size. Example: translate X 30, width 500 and zoom 1.2 give a
    /// right edge of 630; a panel already 800 wide stays 800, one 600 wide becomes 630.
    /// </summary>
    private void HandleContentPanelSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (_scrollViewer == null ||
            _rootPanel == null ||
            _contentPresenter == null ||
            _contentTranslateTransform == null)
            return;

        var contentPanelRightSize = _contentTranslateTransform.X + (_contentPresenter.ActualWidth * _zoomLevel);
        _rootPanel.Width = Math.Max(contentPanelRightSize, _rootPanel.ActualWidth);

        var contentPanelBottomSize = _contentTranslateTransform.Y + (_contentPresenter.ActualHeight * _zoomLevel);
        _rootPanel.Height = Math.Max(contentPanelBottomSize, _rootPanel.ActualHeight);
    }

    /// <summary>
    /// contentLeftMargin below is the margin edge's position in the root panel under the new
    /// margin. If the viewport's left is at or past that edge, the content moves so the edge sits
    /// at panel x 0 and the offset drops by the same amount; otherwise the content moves left by
    /// the current offset and scrolling returns to 0. For a margin of zero or less, both keep the
    /// visible content still.
    /// </summary>
    private void HandleContentNegativeLeftChanged()
    {
        if (_scrollViewer == null ||
            _rootPanel == null ||
            _contentPresenter == null ||
            _contentTranslateTransform == null)
            return;

        double translateX;
        double rootWidth;
        double horizontalOffset;
        
        var contentLeftMargin = _contentTranslateTransform.X + ContentLeftMargin * _zoomLevel;
        // Example at zoom 1 with translate X 0 and offset 0 when the margin becomes -100: the edge
        // is at -100, so translate becomes 100, the offset 100, and the width at least 100 plus
        // the presenter width and at least the viewport width plus 100.
        if (_scrollViewer.HorizontalOffset >= contentLeftMargin)
        {
            translateX = Math.Abs(ContentLeftMargin) * _zoomLevel;
            rootWidth = Math.Max(translateX + _contentPresenter.ActualWidth * _zoomLevel,
                                 _scrollViewer.HorizontalOffset + _scrollViewer.ViewportWidth - contentLeftMargin);
            horizontalOffset = _scrollViewer.HorizontalOffset - (contentLeftMargin);
        }
        else
        {
            translateX = _contentTranslateTransform.X - _scrollViewer.HorizontalOffset;
            rootWidth = Math.Max(_scrollViewer.ViewportWidth, _contentTranslateTransform.X + _contentPresenter.ActualWidth * _zoomLevel);
            horizontalOffset = 0;
        }

        _contentTranslateTransform.X = translateX;
        _rootPanel.Width = rootWidth;
        _scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
    }

    /// <summary>
    /// Vertical counterpart of HandleContentNegativeLeftChanged, using ContentTopMargin,
    /// VerticalOffset, ViewportHeight and the presenter height.
    /// </summary>
    private void HandleContentNegativeTopChanged()
    {
        if (_scrollViewer == null ||
            _rootPanel == null ||
            _contentPresenter == null ||
            _contentTranslateTransform == null)
            return;
        
        double translateY;
        double rootHeight;
        double verticalOffset;
        
        var contentTopMargin = _contentTranslateTransform.Y + ContentTopMargin * _zoomLevel;
        if (_scrollViewer.VerticalOffset >= contentTopMargin)
        {
            translateY = Math.Abs(ContentTopMargin) * _zoomLevel;
            rootHeight = Math.Max(translateY + _contentPresenter.ActualHeight * _zoomLevel,
                                  _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight - contentTopMargin);
            verticalOffset = _scrollViewer.VerticalOffset - (contentTopMargin);
        }
        else
        {
            translateY = _contentTranslateTransform.Y - _scrollViewer.VerticalOffset;
            rootHeight = Math.Max(_scrollViewer.ViewportHeight, _contentTranslateTransform.Y + _contentPresenter.ActualHeight * _zoomLevel);
            verticalOffset = 0;            
        }

        _contentTranslateTransform.Y = translateY;
        _rootPanel.Height = rootHeight;
        _scrollViewer.ScrollToVerticalOffset(verticalOffset);
    }
    
    /// <summary>
    /// Move position minus the press point, shifted by the scaled margin. Example at zoom 1, margin
    /// 0 and translate 0: pressed at presenter x 100, moving to ScrollViewer x 150 gives x 50, and
    /// moving to x 40 gives -60.
    /// </summary>
    private void Drag(Point scrollViewerMousePos)
    {
        var x = scrollViewerMousePos.X - _dragButtonDownPos.X + ContentLeftMargin * _zoomLevel;
        var y = scrollViewerMousePos.Y - _dragButtonDownPos.Y + ContentTopMargin * _zoomLevel;
        
        AdjustScrollAndContentPosOnDrag(x, y);
        UpdateContentBorderBounds();
    }

    /// <summary>
    /// For a positive coordinate the current offset is added to put it in panel coordinates and the
    /// content moves inside the root panel through the translate while the offset stays. For zero
    /// or less, the translate falls back to the margin width and the overshoot becomes the scroll
    /// offset, so dragging further scrolls instead of moving the content.
    /// </summary>
    private void AdjustScrollAndContentPosOnDrag(double contentX, double contentY)
    {
        if (_scrollViewer == null ||
            _rootPanel == null ||
            _contentPresenter == null ||
            _contentTranslateTransform == null)
            return;

        double translateX;
        double translateY;
        double rootPanelWidth;
        double rootPanelHeight;
        double horizontalOffset;
        double verticalOffset;

        // Continuing the Drag example with viewport 800 and presenter width 1000: x 50 at offset 0
        // gives translate 50 and width 1050; x -60 gives translate 0, offset 60 and width
        // max(1000, 860) = 1000.
        if (contentX > 0d)
        {
            var scrollViewerHorOffset = _scrollViewer.HorizontalOffset;

            contentX += scrollViewerHorOffset;
                
            translateX = contentX + Math.Abs(ContentLeftMargin) * _zoomLevel;
            rootPanelWidth = contentX + _contentPresenter.ActualWidth * _zoomLevel;
            horizontalOffset = scrollViewerHorOffset;
        }
        else
        {
            var contentPresenterWidth = _contentPresenter.ActualWidth * _zoomLevel;

            translateX = Math.Abs(ContentLeftMargin) * _zoomLevel;
            rootPanelWidth = Math.Max(contentPresenterWidth, _scrollViewer.ViewportWidth + Math.Abs(contentX));
            horizontalOffset = Math.Abs(contentX);
        }

        if (contentY > 0d)
        {
            var scrollViewerVertOffset = _scrollViewer.VerticalOffset;
                
            contentY += scrollViewerVertOffset;
                
            translateY = contentY + Math.Abs(ContentTopMargin) * _zoomLevel;
            rootPanelHeight = contentY + _contentPresenter.ActualHeight * _zoomLevel;
            verticalOffset = scrollViewerVertOffset;
        }
        else
        {
            var contentPresenterHeight = _contentPresenter.ActualHeight * _zoomLevel;

            translateY = Math.Abs(ContentTopMargin) * _zoomLevel;
            rootPanelHeight = Math.Max(contentPresenterHeight, _scrollViewer.ViewportHeight + Math.Abs(contentY));
            verticalOffset = Math.Abs(contentY);
        }

        _contentTranslateTransform.X = translateX;
        _contentTranslateTransform.Y = translateY;
        _rootPanel.Width = rootPanelWidth;
        _rootPanel.Height = rootPanelHeight;

        // Laying out the panel before scrolling makes the ScrollViewer's extent include the new
        // size when the offsets are set.
        _rootPanel.UpdateLayout();

        _scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
        _scrollViewer.ScrollToVerticalOffset(verticalOffset);

        // Applies the new offsets now, so the next mouse move reads the updated HorizontalOffset
        // and VerticalOffset.
        _scrollViewer.UpdateLayout();
    }

    /// <summary>
    /// Each wheel event moves one ZoomStep whatever the size of its delta; a delta of 0 leaves the
    /// level unchanged.
    /// </summary>
    private void Zoom(int mouseWheelDelta, Point contentPresenterMousePos)
    {
        if (_contentScaleTransform == null)
            return;
        
        var oldZoomLevel = _zoomLevel;
        if ((_zoomLevel < MaxZoomLevel) && (mouseWheelDelta > 0))
        {
            _zoomLevel += ZoomStep;
        }
        else if ((MinZoomLevel < _zoomLevel) && (mouseWheelDelta < 0))
        {
            _zoomLevel -= ZoomStep;
        }

        // Catches steps that overshoot a limit: 1.95 plus 0.1 becomes 2.0 with the default
        // maximum.
        _zoomLevel = Math.Clamp(_zoomLevel, MinZoomLevel, MaxZoomLevel);

       
        _contentScaleTransform.ScaleX = _zoomLevel;
        _contentScaleTransform.ScaleY = _zoomLevel;

        // A presenter-local point p sits at translate plus p times zoom, so a zoom change moves it
        // by p times (new minus old); shifting by p times (old minus new) puts it back under the
        // cursor. Example: p.X 200 zooming from 1.0 to 1.1 gives xChange -20.
        var xChange = contentPresenterMousePos.X * (oldZoomLevel - _zoomLevel);
        var yChange = contentPresenterMousePos.Y * (oldZoomLevel - _zoomLevel);

        AdjustScrollAndContentPosOnZoom(xChange, yChange);
        UpdateContentBorderBounds();
    }

    /// <summary>
    /// Applies the zoom shift either to the scroll offset or to the translate on each axis, then
    /// pushes everything right if the margin edge would cross the panel's left or top.
    /// </summary>
    private void AdjustScrollAndContentPosOnZoom(double xChange, double yChange)
    {
        if (_scrollViewer == null ||
            _rootPanel == null ||
            _contentPresenter == null ||
            _contentTranslateTransform == null)
            return;

        var adjustX = false;
        var adjustY = false;
        
        var nextTranslateX = _contentTranslateTransform.X + xChange;
        var nextTranslateY = _contentTranslateTransform.Y + yChange;

        var horizontalOffset = _scrollViewer.HorizontalOffset;
        var verticalOffset = _scrollViewer.VerticalOffset;

        // When the shifted translate would be negative or at or left of the current offset, the
        // offset takes the shift and the translate stays; otherwise the translate takes it.
        if (nextTranslateX < 0 || _scrollViewer.HorizontalOffset >= nextTranslateX)
        {
            adjustX = true;
        }

        if (nextTranslateY < 0 || _scrollViewer.VerticalOffset >= nextTranslateY)
        {
            adjustY = true;
        }

        double newContentPresenterRight;
        double newContentPresenterBottom;
        
        if (adjustX)
        {
            horizontalOffset -= xChange;
            
            var contentPresenterWidth = _contentPresenter.ActualWidth * _zoomLevel;
            var viewportRight = horizontalOffset + _scrollViewer.ViewportWidth;
            
            // The panel covers the scaled presenter or reaches the viewport's new right edge,
            // whichever is larger, so the new offset stays inside the extent.
            newContentPresenterRight = Math.Max(contentPresenterWidth, viewportRight);
        }
        else
        {
            // The panel reaches the presenter's new right edge but is never narrower than the
            // viewport.
            var contentPresenterRight = nextTranslateX + _contentPresenter   .ActualWidth * _zoomLevel;
            var viewportRight = _scrollViewer.HorizontalOffset + _scrollViewer.ViewportWidth;

            newContentPresenterRight = Math.Max(contentPresenterRight, _scrollViewer.ViewportWidth);

            // Moves the content left by however far the viewport's right edge lies beyond
            // newContentPresenterRight.
            nextTranslateX -= (Math.Max(viewportRight - newContentPresenterRight, 0));
            _contentTranslateTransform.X = nextTranslateX;
        }
        
        if (adjustY)
        {
            verticalOffset -= yChange;
            
            var contentPresenterHeight = _contentPresenter.ActualHeight * _zoomLevel;
            var viewportBottom = verticalOffset + _scrollViewer.ViewportHeight;
            
            newContentPresenterBottom = Math.Max(contentPresenterHeight, viewportBottom);
        }
        else
        {
            var contentPresenterBottom = nextTranslateY + _contentPresenter.ActualHeight * _zoomLevel;
            var viewportBottom = _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight;

            newContentPresenterBottom = Math.Max(contentPresenterBottom, _scrollViewer.ViewportHeight);
            nextTranslateY -= (Math.Max(viewportBottom - newContentPresenterBottom, 0));

            _contentTranslateTransform.Y = nextTranslateY;
        }

        // The margin edge must not fall left of panel x 0; if it does, translate, panel width and
        // offset all move right by the same amount so the view does not jump. Example: translate
        // 40, margin -50 and zoom 1.0 give -10, so translate becomes 50 and width and offset grow
        // by 10.
        var contentLeftMargin = _contentTranslateTransform.X + ContentLeftMargin * _zoomLevel;
        if (contentLeftMargin < 0)
        {
            _contentTranslateTransform.X -= contentLeftMargin;
            newContentPresenterRight -= contentLeftMargin;
            horizontalOffset -= contentLeftMargin;
        }
        
        // Same correction for the top margin edge.
        var contentTopMargin = _contentTranslateTransform.Y + ContentTopMargin * _zoomLevel;
        if (contentTopMargin < 0)
        {
            _contentTranslateTransform.Y -= contentTopMargin;
            newContentPresenterBottom -= contentTopMargin;
            verticalOffset -= contentTopMargin;
        }

        _rootPanel.Width = newContentPresenterRight;
        _rootPanel.Height = newContentPresenterBottom;

        _scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
        _scrollViewer.ScrollToVerticalOffset(verticalOffset);
    }

    /// <summary>
    /// Sets the border's own translate and size to cover the margin area plus the scaled presenter,
    /// widened by its thickness on each side so the stroke lies outside that area. Drag and Zoom
    /// call it. Example: translate X 100, margin -50, zoom 2, presenter width 300, thickness 1:
    /// left 0 minus 1 = -1, width 700 plus 2 = 702.
    /// </summary>
    private void UpdateContentBorderBounds()
    {
        if (_contentBorder == null ||
            _contentPresenter == null ||
            _contentTranslateTransform == null)
            return;

        var borderLeft = _contentTranslateTransform.X + ContentLeftMargin * _zoomLevel;
        var borderTop = _contentTranslateTransform.Y + ContentTopMargin * _zoomLevel;
        var borderWidth = (_contentPresenter.ActualWidth + Math.Abs(ContentLeftMargin)) * _zoomLevel;
        var borderHeight = (_contentPresenter.ActualHeight + Math.Abs(ContentTopMargin)) * _zoomLevel;
        
        // Adjust bounds to account for border
        borderLeft -= _contentBorder.BorderThickness.Left;
        borderTop -= _contentBorder.BorderThickness.Top;
        borderWidth += _contentBorder.BorderThickness.Left + _contentBorder.BorderThickness.Right;
        borderHeight += _contentBorder.BorderThickness.Top + _contentBorder.BorderThickness.Bottom;
        
        // Any RenderTransform on the border that is not a TranslateTransform is replaced on first
        // use.
        var contentBorderTransform = _contentBorder.RenderTransform as TranslateTransform;
        if (contentBorderTransform == null)
        {
            contentBorderTransform = new () 
                { X = borderLeft, Y = borderTop };
            
            _contentBorder.RenderTransform = contentBorderTransform;
        }

        contentBorderTransform.X = borderLeft;
        contentBorderTransform.Y = borderTop;
        _contentBorder.Width = borderWidth;
        _contentBorder.Height = borderHeight;
    }

    /// <summary>
    /// bounds are in unscaled content units; scaling by the zoom and adding the translate puts them
    /// in the root-panel pixels that the drag and zoom code compares with the scroll offsets.
    /// </summary>
    public void BringBoundsIntoView(RectangleBounds bounds)
    {
        if (_scrollViewer == null ||
            _contentTranslateTransform == null)
            return;

        var scale = (float)_zoomLevel;
        var scaledContentBounds = new RectangleBounds(bounds.Left * scale + (float)_contentTranslateTransform.X,
                                                      bounds.Top * scale + (float)_contentTranslateTransform.Y,
                                                      bounds.Width * scale,
                                                      bounds.Height * scale);
        
        var horizontalOffset = _scrollViewer.HorizontalOffset;
        var verticalOffset = _scrollViewer.VerticalOffset;
        
        // If content bounds are outside of viewport, bring into view.
        if (scaledContentBounds.Left < _scrollViewer.HorizontalOffset)
        {
            horizontalOffset = scaledContentBounds.Left - BringBoundsIntoViewOffset;
        }
        else if (scaledContentBounds.Right > _scrollViewer.HorizontalOffset + _scrollViewer.ViewportWidth)
        {
            horizontalOffset = scaledContentBounds.Right - _scrollViewer.ViewportWidth + BringBoundsIntoViewOffset;
        }
        
        // Same rule vertically, with the top edge tested before the bottom.
        if (scaledContentBounds.Top < _scrollViewer.VerticalOffset)
        {
            verticalOffset = scaledContentBounds.Top - BringBoundsIntoViewOffset;
        }
        else if (scaledContentBounds.Bottom > _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight)
        {
            verticalOffset = scaledContentBounds.Bottom - _scrollViewer.ViewportHeight + BringBoundsIntoViewOffset;
        }
        
        // The shared animations are rewritten to run from the current offsets to the targets; an
        // axis that needs no scroll animates from its offset to the same value.
        _horizontalOffsetAnimation.KeyFrames[0].Value = _scrollViewer.HorizontalOffset;
        _horizontalOffsetAnimation.KeyFrames[1].Value = horizontalOffset;
        
        _verticalOffsetAnimation.KeyFrames[0].Value = _scrollViewer.VerticalOffset;
        _verticalOffsetAnimation.KeyFrames[1].Value = verticalOffset;
        
        // ScrollViewer's HorizontalOffset and VerticalOffset are read-only, so the animations
        // target attached properties from ScrollViewerAttachedProperties; BeginAnimation replaces
        // any animation still running on the same property.
        _scrollViewer.BeginAnimation(ScrollViewerAttachedProperties.HorizontalOffsetWrapperProperty, _horizontalOffsetAnimation);
        _scrollViewer.BeginAnimation(ScrollViewerAttachedProperties.VerticalOffsetWrapperProperty, _verticalOffsetAnimation);
    }
}
