/*
 * Draws one go-to arrow from a model onto a canvas. The constructor builds five elements: the
 * line, a number box at each end, a bordered button, and a small dot at the start. It ties them to
 * the model with reactive bindings that last until RemoveFromCanvas disposes them. The owner adds
 * the elements to a canvas, then calls SetStartPos and SetEndPos to place the ends and Update to
 * redraw. A container source shows a start number box, while any other source shows the button and
 * the dot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using UI.Controls.ScriptTreeView.GoToArrows.Models;
using UI.Shapes;
using ReactiveUI;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using Canvas = System.Windows.Controls.Canvas;
using Ellipse = System.Windows.Shapes.Ellipse;

namespace UI.Controls.ScriptTreeView.GoToArrows;

/// <summary>
/// Not itself a visual element; DependencyObject supplies the storage for ArrowData and the
/// Dispatcher used by the click handler.
/// </summary>
internal sealed class GoToArrow : DependencyObject
{
    /// <summary>
    /// In device-independent pixels: how far the button's right edge reaches past the start X.
    /// </summary>
    private const int SelectTargetButtonXOffset = 10;

    /// <summary>
    /// Read-only registration, so setting the value needs this key; the class sets it once, in the
    /// constructor.
    /// </summary>
    public static readonly DependencyPropertyKey ArrowDataPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(ArrowData),
        typeof(GoToArrowModel),
        typeof(GoToArrow),
        new FrameworkPropertyMetadata(null));

    private Arrow? _arrow;
    private NumberBox? _startNumberBox;
    private NumberBox? _endNumberBox;
    private RaldeVoButton? _selectTargetButton;
    private Border? _selectTargetButtonBorder;
    private Ellipse? _startEllipse;
    /// <summary>
    /// Both start at (0, 0), so the line sits at the origin until SetStartPos and SetEndPos run.
    /// Point is a struct, so each setter must write its point back into the arrow's Points list.
    /// </summary>
    private Point _startPos;
    private Point _endPos;

    /// <summary>
    /// Every owned element; AddToCanvas, RemoveFromCanvas and the presenter's hide step all walk
    /// this list.
    /// </summary>
    private readonly List<UIElement> _uiElements;
    /// <summary>
    /// Holds every subscription made in GenerateUIElements, so a single Dispose in RemoveFromCanvas
    /// stops them all.
    /// </summary>
    private readonly CompositeDisposable _disposables;

    public GoToArrow(GoToArrowModel arrowData)
    {
        ArrowData = arrowData;
        _uiElements = new List<UIElement>(5);
        _disposables = new CompositeDisposable();

        GenerateUIElements();
    }

    public GoToArrowModel ArrowData
    {
        get => (GoToArrowModel)GetValue(ArrowDataPropertyKey.DependencyProperty);
        private set => SetValue(ArrowDataPropertyKey, value);
    }

    private int StartIndex => ArrowData.SourceGlobalIndex;
    /// <summary>
    /// Null when the model has no target index; the start then shifts downward, and the end does
    /// not shift at all.
    /// </summary>
    private int? EndIndex => ArrowData.TargetGlobalIndex;

    internal Arrow? Arrow => _arrow;
    
    internal NumberBox? StartNumberBox => _startNumberBox;
    
    internal NumberBox? EndNumberBox => _endNumberBox;
    
    internal Border? SelectTargetButtonBorder => _selectTargetButtonBorder;
    
    internal Ellipse? StartEllipse => _startEllipse;
    
    internal List<UIElement> UIElements => _uiElements;

    [MemberNotNull(nameof(_arrow), nameof(_startNumberBox), nameof(_endNumberBox), nameof(_selectTargetButton),
        nameof(_selectTargetButtonBorder), nameof(_startEllipse))]
    private void GenerateUIElements()
    {
        // The two-point list created here is what SetStartPos and SetEndPos check before writing
        // to index 0 and index 1.
        _arrow = new Arrow
        {
            Points = new List<Point> { _startPos, _endPos },
            Stroke = (Brush)Application.Current.FindResource("Text.Tertiary")!,
            Fill = (Brush)Application.Current.FindResource("Text.Tertiary")!,
            ArrowHeadLength = 6.0,
            ArrowHeadThickness = 5.0,
            StrokeThickness = 1.0,
            IsShowed = true
        };

        _startNumberBox = new NumberBox();
        _endNumberBox = new NumberBox();

        _selectTargetButton = new RaldeVoButton
        {
            DataContext = ArrowData,
            Style = (Style)Application.Current.FindResource("SelectGoToTargetRaldeVoButton")!
        };

        // Mirrors the button's hover state into the source tree item's
        // IsMouseOverSelectTargetButton flag.
        _selectTargetButton.WhenAnyValue(x => x.IsMouseOver)
            .ObserveOn(RxApp.MainThreadScheduler) // ObserveOn required before BindTo otherwise exception is thrown.
            .BindTo(this, x => x.ArrowData.SourceTreeItem.IsMouseOverSelectTargetButton)
            .DisposeWith(_disposables);

        ArrowData.WhenAnyValue(x => x.SourceGlobalIndex)
            .ObserveOn(RxApp
                .MainThreadScheduler) // ObserveOn required before BindTo otherwise exception is thrown.
            .BindTo(_startNumberBox, x => x.Number)
            .DisposeWith(_disposables);

        // Pairs each target index with this arrow; Publish and RefCount let the four consumers
        // below share one subscription to the model.
        var endIndexWithCorrespondingGoToArrow = ArrowData.WhenAnyValue(x => x.TargetGlobalIndex)
            .WithLatestFrom(Observable.Return(this))
            .ObserveOn(RxApp.MainThreadScheduler) // ObserveOn required before BindTo otherwise exception is thrown.
            .Publish()
            .RefCount();

        endIndexWithCorrespondingGoToArrow
            .Select(x => x.Item1)
            .BindTo(_endNumberBox, x => x.Number)
            .DisposeWith(_disposables);

        endIndexWithCorrespondingGoToArrow
            .Select(x => x.Item1)
            .BindTo(_selectTargetButton, x => x.Content)
            .DisposeWith(_disposables);

        endIndexWithCorrespondingGoToArrow
            .Select(x => x.Item1)
            .Select(x => x is not null ? Visibility.Visible : Visibility.Collapsed)
            .BindTo(_selectTargetButton, x => x.Visibility)
            .DisposeWith(_disposables);

        // Item2 is this arrow; when the model has both a target and a target index, the end is
        // placed again from X2 and Y2 and the line is redrawn.
        endIndexWithCorrespondingGoToArrow
            .Select(x => x.Item2)
            .Subscribe(goToArrow =>
            {
                if (goToArrow.ArrowData.HasTarget)
                {
                    if (goToArrow.ArrowData.TargetGlobalIndex.HasValue)
                    {
                        goToArrow.SetEndPos(goToArrow.ArrowData.X2, goToArrow.ArrowData.Y2);
                        goToArrow.Arrow.Update();
                    }
                }
            })
            .DisposeWith(_disposables);

        // Starts collapsed; AlignSelectTargetButton shows it or hides it once a start position is
        // set.
        _selectTargetButtonBorder = new Border
        {
            Background = (Brush)Application.Current.FindResource("Background.Accent")!,
            CornerRadius = new CornerRadius(4),
            Child = _selectTargetButton,
            Visibility = Visibility.Collapsed
        };

        _startEllipse = new Ellipse
        {
            Fill = (Brush)Application.Current.FindResource("Text.Tertiary")!,
            Width = 4.0,
            Height = 4.0
        };

        _uiElements.Add(_arrow);
        _uiElements.Add(_startNumberBox);
        _uiElements.Add(_endNumberBox);
        _uiElements.Add(_selectTargetButtonBorder);
        _uiElements.Add(_startEllipse);

        // These handlers are not part of _disposables, so they stay attached after
        // RemoveFromCanvas.
        _selectTargetButton.Click += HandleSelectTargetButtonClick;
        _selectTargetButtonBorder.SizeChanged += HandleSelectTargetButtonBorderSizeChanged;
    }

    /// <summary>
    /// The caller passes true for displayNumberBox when the source is a container. The number-box
    /// branch can shift _startPos, and the dot and the line then use the shifted point.
    /// </summary>
    internal void SetStartPos(double x, double y, double sourceMiddleY, bool displayNumberBox)
    {
        _startPos.X = x;
        _startPos.Y = y;

        // The position is stored before this check, so a later size-change realignment still has
        // it even when the method returns early.
        if (_arrow is null || _arrow.Points.Count != 2 || _startNumberBox is null ||
            _selectTargetButton is null || _selectTargetButtonBorder is null || _startEllipse is null)
        {
            return;
        }

        if (displayNumberBox)
        {
            _selectTargetButtonBorder.Visibility = Visibility.Hidden;
            AlignStartNumberBox(_startNumberBox, ref _startPos);
        }
        else
        {
            _startNumberBox.Visibility = Visibility.Hidden;
            AlignSelectTargetButton(_selectTargetButtonBorder, _startPos, sourceMiddleY);
        }

        AlignStartEllipse(_startEllipse, _startPos);

        _arrow.Points[0] = _startPos;
    }

    /// <summary>
    /// Centres the box on the start, then moves the start half the box height toward the target.
    /// Example: with height 20, Y 100, start index 5 and end index 2, Y becomes 90, the top edge.
    /// With end index 8, or with no end index, Y becomes 110.
    /// </summary>
    private void AlignStartNumberBox(NumberBox startNumberBox, ref Point startPos)
    {
        // Measuring with unlimited room gives DesiredSize now, before any layout pass has sized
        // the box.
        startNumberBox.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        var xOffset = startNumberBox.DesiredSize.Width / 2;
        var yOffset = startNumberBox.DesiredSize.Height / 2;

        Canvas.SetLeft(startNumberBox, startPos.X - xOffset);
        Canvas.SetTop(startNumberBox, startPos.Y - yOffset);

        startPos.Y = StartIndex > EndIndex.GetValueOrDefault() && EndIndex.HasValue
            ? startPos.Y - yOffset
            : startPos.Y + yOffset;

        startNumberBox.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Places the button's right edge SelectTargetButtonXOffset past the start X and centres it on
    /// the source's middle Y. Example: a width of 30 at X 50 gives Left 20, so the button spans 20
    /// to 50 and its right edge sits on the start X. For a container source the button is hidden
    /// instead.
    /// </summary>
    private void AlignSelectTargetButton(Border selectTargetButtonBorder, Point startPos, double sourceMiddleY)
    {
        if (ArrowData.SourceTreeItemIsContainer)
        {
            selectTargetButtonBorder.Visibility = Visibility.Hidden;
            return;
        }

        selectTargetButtonBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        Canvas.SetLeft(selectTargetButtonBorder,
            startPos.X - selectTargetButtonBorder.DesiredSize.Width + SelectTargetButtonXOffset);
        Canvas.SetTop(selectTargetButtonBorder, sourceMiddleY - selectTargetButtonBorder.DesiredSize.Height / 2);

        selectTargetButtonBorder.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Centres the dot on the start point; for a container source the dot is hidden.
    /// </summary>
    private void AlignStartEllipse(Ellipse startEllipse, Point startPos)
    {
        if (ArrowData.SourceTreeItemIsContainer)
        {
            startEllipse.Visibility = Visibility.Hidden;
            return;
        }

        startEllipse.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        Canvas.SetLeft(startEllipse, startPos.X - startEllipse.DesiredSize.Width / 2);
        Canvas.SetTop(startEllipse, startPos.Y - startEllipse.DesiredSize.Height / 2);

        startEllipse.Visibility = Visibility.Visible;
    }

    internal void SetEndPos(double x, double y)
    {
        _endPos.X = x;
        _endPos.Y = y;

        if (_arrow is null || _arrow.Points.Count != 2 || _endNumberBox is null)
        {
            return;
        }

        AlignEndNumberBox(_endNumberBox, ref _endPos);

        _arrow.Points[1] = _endPos;
    }

    /// <summary>
    /// Centres the box on the end, then moves the tip half the box height toward the source.
    /// Example: with height 20, Y 300, end index 8 and start index 5, the tip goes to 290; with end
    /// index 2 it goes to 310. With no end index the tip stays at the centre.
    /// </summary>
    private void AlignEndNumberBox(NumberBox endNumberBox, ref Point endPos)
    {
        endNumberBox.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

        var xOffset = endNumberBox.DesiredSize.Width / 2;
        var yOffset = endNumberBox.DesiredSize.Height / 2;

        Canvas.SetLeft(endNumberBox, endPos.X - xOffset);
        Canvas.SetTop(endNumberBox, endPos.Y - yOffset);

        if (EndIndex.HasValue)
        {
            endPos.Y = EndIndex.GetValueOrDefault() > StartIndex && EndIndex.HasValue
                ? endPos.Y - yOffset
                : endPos.Y + yOffset;
        }

        endNumberBox.Visibility = Visibility.Visible;
    }

    internal void Update() => _arrow?.Update();

    internal void AddToCanvas(Canvas canvas) => UIElements.ForEach(x => canvas.Children.Add(x));

    /// <summary>
    /// Takes the elements off the canvas and ends their bindings; the arrow is not used again.
    /// </summary>
    internal void RemoveFromCanvas(Canvas canvas)
    {
        UIElements.ForEach(x => canvas.Children.Remove(x));
        _disposables.Dispose();
    }

    /// <summary>
    /// Asks the target tree item for the child that has the dependency's step id; nothing happens
    /// when there is no id or no match.
    /// </summary>
    private void HandleSelectTargetButtonClick(object sender, RoutedEventArgs e)
    {
        if (ArrowData.GoToDependency.TargetStepId is null)
        {
            return;
        }

        var actualTargetTreeItem =
            ArrowData.TargetTreeItem?.GetChildItemFromId(ArrowData.GoToDependency.TargetStepId);
        if (actualTargetTreeItem is null)
        {
            return;
        }

        // Queued at Loaded priority instead of running inline, so it runs after the click has been
        // handled.
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
            new Action(() => { actualTargetTreeItem.BringIntoViewAnimated(); }));
    }

    /// <summary>
    /// The border follows the button's size, and the button's content is the target index;
    /// realigning keeps the right edge anchored to the start X.
    /// </summary>
    private void HandleSelectTargetButtonBorderSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (ArrowData.SourceTreeItemIsContainer)
        {
            return;
        }

        AlignSelectTargetButton(_selectTargetButtonBorder, _startPos, ArrowData.SourceMiddleY);
    }
}
