using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ReactiveUI;
using UI.Controls.Flowchart.Virtualization;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using VALVINOR.Logic;

namespace UI.Controls.Flowchart;

/// <summary>
/// Shows a script as a flowchart: a root container over the script's logic, drawn by a virtualizing
/// canvas inside a scroll, drag and zoom panel. Only the items in the viewport get visuals; the
/// arrows are generated once the first visuals have reported their sizes.
/// </summary>
[TemplatePart(Name = ScrollDragZoomPanelPartName, Type = typeof(FlowchartScrollDragZoomPanel))]
[TemplatePart(Name = VirtualContainerPartName, Type = typeof(VirtualContainer))]
public class Flowchart : Control
{
    private const string ScrollDragZoomPanelPartName = "PART_ScrollDragZoomPanel";
    private const string VirtualContainerPartName = "PART_VirtualContainer";

    public static readonly DependencyProperty ScriptProperty = DependencyProperty.Register(
        nameof(Script), typeof(Script), typeof(Flowchart), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty CurrentExecutingStepIdProperty = DependencyProperty.Register(
        nameof(CurrentExecutingStepId), typeof(string), typeof(Flowchart), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty SingleNodeHeaderTemplateProperty = DependencyProperty.Register(
        nameof(SingleNodeHeaderTemplate), typeof(DataTemplate), typeof(Flowchart), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty ContainerNodeHeaderTemplateProperty = DependencyProperty.Register(
        nameof(ContainerNodeHeaderTemplate), typeof(DataTemplate), typeof(Flowchart), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty StartByStepCommandProperty = DependencyProperty.Register(
        nameof(StartByStepCommand), typeof(ICommand), typeof(Flowchart), new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty ToggleBreakpointCommandProperty = DependencyProperty.Register(
        nameof(ToggleBreakpointCommand), typeof(ICommand), typeof(Flowchart), new FrameworkPropertyMetadata(null));

    private FlowchartScrollDragZoomPanel? _scrollDragZoomPanel;
    private VirtualContainer? _virtualContainer;
    private ContainerNodeViewModel? _rootNode;
    private CompositeDisposable? _openDisposables;
    private bool _arrowsGenerated;

    static Flowchart()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Flowchart), new FrameworkPropertyMetadata(typeof(Flowchart)));
    }

    public Flowchart()
    {
        Focusable = true;
        Loaded += (_, _) => Open();
        Unloaded += (_, _) => Close();
    }

    /// <summary>
    /// Raised for every dependency property change, so the nodes can follow the executing step.
    /// </summary>
    public new event DependencyPropertyChangedEventHandler? PropertyChanged;

    public Script? Script
    {
        get => (Script?)GetValue(ScriptProperty);
        set => SetValue(ScriptProperty, value);
    }

    public string? CurrentExecutingStepId
    {
        get => (string?)GetValue(CurrentExecutingStepIdProperty);
        set => SetValue(CurrentExecutingStepIdProperty, value);
    }

    public DataTemplate? SingleNodeHeaderTemplate
    {
        get => (DataTemplate?)GetValue(SingleNodeHeaderTemplateProperty);
        set => SetValue(SingleNodeHeaderTemplateProperty, value);
    }

    public DataTemplate? ContainerNodeHeaderTemplate
    {
        get => (DataTemplate?)GetValue(ContainerNodeHeaderTemplateProperty);
        set => SetValue(ContainerNodeHeaderTemplateProperty, value);
    }

    public ICommand? StartByStepCommand
    {
        get => (ICommand?)GetValue(StartByStepCommandProperty);
        set => SetValue(StartByStepCommandProperty, value);
    }

    public ICommand? ToggleBreakpointCommand
    {
        get => (ICommand?)GetValue(ToggleBreakpointCommandProperty);
        set => SetValue(ToggleBreakpointCommandProperty, value);
    }

    public FlowchartViewModel? ViewModel { get; private set; }

    /// <summary>
    /// The canvas the item visuals are placed on, in flowchart coordinates.
    /// </summary>
    public Canvas? Canvas => _virtualContainer?.GetCanvas();

    public override void OnApplyTemplate()
    {
        Close();
        base.OnApplyTemplate();

        _scrollDragZoomPanel = GetTemplateChild(ScrollDragZoomPanelPartName) as FlowchartScrollDragZoomPanel;
        _virtualContainer = GetTemplateChild(VirtualContainerPartName) as VirtualContainer;

        if (IsLoaded)
        {
            Open();
        }
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        PropertyChanged?.Invoke(this, e);

        if (e.Property == ScriptProperty && IsLoaded)
        {
            Close();
            Open();
        }
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);

        // Items mark their own presses handled, so a press that gets here is on the background.
        Focus();
        ViewModel?.DeselectAllCommand.Execute().Subscribe();
    }

    /// <summary>
    /// Tunnels, so the nodes know the pointer's position before a dragged node moves with it.
    /// </summary>
    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
        base.OnPreviewMouseMove(e);

        if (ViewModel is not null && Canvas is not null)
        {
            var position = e.GetPosition(Canvas);
            ViewModel.SetMousePosition(new System.Numerics.Vector2((float)position.X, (float)position.Y));
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        if (e.Key == Key.Delete && ViewModel is not null)
        {
            ViewModel.DeleteSelectedStepsAndArrowsCommand.Execute().Subscribe();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Builds the view models for the script and starts drawing them; needs the template parts.
    /// </summary>
    private void Open()
    {
        if (ViewModel is not null || Script is null || _virtualContainer is null)
        {
            return;
        }

        var flowchart = new FlowchartViewModel { Script = Script, IsVisible = true };
        _rootNode = new ContainerNodeViewModel(null, Script.Logic, flowchart);
        _rootNode.Init();
        ViewModel = flowchart;
        UpdateViewport();

        flowchart.Activator.Activate();
        _rootNode.Activator.Activate();

        _openDisposables = new CompositeDisposable();
        _arrowsGenerated = false;

        flowchart.WhenAnyValue(x => x.Width, x => x.Height)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(size =>
            {
                _virtualContainer.Width = Math.Max(size.Item1, 0);
                _virtualContainer.Height = Math.Max(size.Item2, 0);
            })
            .DisposeWith(_openDisposables);

        Observable.FromEventPattern(h => flowchart.NodePositionChangedOnDrag += h, h => flowchart.NodePositionChangedOnDrag -= h)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ => _virtualContainer.InvalidateReality())
            .DisposeWith(_openDisposables);

        if (_scrollDragZoomPanel is not null)
        {
            Observable.FromEventPattern(h => _scrollDragZoomPanel.ScrollZoomDragSizeChanged += h, h => _scrollDragZoomPanel.ScrollZoomDragSizeChanged -= h)
                .Subscribe(_ =>
                {
                    UpdateViewport();
                    _virtualContainer.InvalidateReality();
                })
                .DisposeWith(_openDisposables);
        }

        _virtualContainer.RealizationCompleted += HandleRealizationCompleted;
        _virtualContainer.DataObjectsProvider = flowchart.ItemsToDisplayProvider;
        _virtualContainer.InvalidateReality();
    }

    private void Close()
    {
        if (ViewModel is null)
        {
            return;
        }

        if (_virtualContainer is not null)
        {
            _virtualContainer.CancelRealization();
            _virtualContainer.RealizationCompleted -= HandleRealizationCompleted;
            _virtualContainer.DataObjectsProvider = null;
        }

        _openDisposables?.Dispose();
        _rootNode?.Activator.Deactivate();
        ViewModel.Activator.Deactivate();
        ViewModel = null;
        _rootNode = null;
    }

    /// <summary>
    /// The arrows are routed around the nodes, so they are generated once the first visuals have
    /// given the nodes their sizes.
    /// </summary>
    private void HandleRealizationCompleted(object? sender, EventArgs e)
    {
        if (_arrowsGenerated || _rootNode is null)
        {
            return;
        }

        _arrowsGenerated = true;

        // Deferred past layout, when the new visuals have reported their sizes.
        var rootNode = _rootNode;
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => rootNode.GenerateArrowsRecursive());
    }

    /// <summary>
    /// Tells the view model which part of the flowchart is on screen, so only that part is drawn.
    /// </summary>
    private void UpdateViewport()
    {
        if (ViewModel is null)
        {
            return;
        }

        var scrollViewer = _scrollDragZoomPanel?.ScrollViewer;
        ViewModel.ScrollZoomLevel = (float)(_scrollDragZoomPanel?.ZoomLevel ?? 1d);
        ViewModel.ScrollHorizontalOffset = (float)(scrollViewer?.HorizontalOffset ?? 0d);
        ViewModel.ScrollVerticalOffset = (float)(scrollViewer?.VerticalOffset ?? 0d);
        ViewModel.ScrollViewportWidth = (float)(scrollViewer?.ViewportWidth ?? ActualWidth);
        ViewModel.ScrollViewportHeight = (float)(scrollViewer?.ViewportHeight ?? ActualHeight);
        ViewModel.ScrollContentXOffset = (float)(_scrollDragZoomPanel?.ContentXOffset ?? 0d);
        ViewModel.ScrollContentYOffset = (float)(_scrollDragZoomPanel?.ContentYOffset ?? 0d);
    }
}
