/*
 * Base control for flowchart nodes. It makes the node draggable through a RepositionBehavior and
 * mirrors a NodeViewModel's position, drag bounds, enabled, error and warning state into that
 * behavior and into read-only dependency properties. Handlers for the behavior, the owning
 * flowchart and the debug button are attached in OnActivate and removed in OnDeactivate, while the
 * PreviewMouseUp drop handler is attached in the constructor. Drag offsets go to the view model
 * through SetPosition, a Ctrl-held drag can end in a drop through DropCommand, and the flowchart's
 * CurrentExecutingStepId sets IsExecuting. A double-click toggles a breakpoint unless a subclass
 * overrides DoubleLeftMouseDown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using VALVINOR.Logic;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels.StepNodes;
using RepositionBehavior = UI.Behaviors.RepositionBehavior;
using ReactiveUI;
using System.Reactive.Linq;
using System;
using System.Linq.Expressions;
using UI.Flowchart.ViewModels;
using System.Reactive.Disposables;
using System.ComponentModel;

namespace UI.Controls.Flowchart
{
    [TemplatePart(Name = DescriptionPresenterPartName, Type = typeof(ContentControl))]
    [TemplatePart(Name = DebugButtonPartName, Type = typeof(Button))]
    public abstract class Node<T> : FlowchartItem<T> where T: NodeViewModel
    {
        /// <summary>
        /// Read-only outside the class. The private setters are fed from the view model, or for
        /// IsExecuting from the flowchart.
        /// </summary>
        public static readonly DependencyPropertyKey IsExecutingPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsExecuting),
            typeof(bool),
            typeof(Node<T>),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyPropertyKey IsEffectivelyEnabledPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsEffectivelyEnabled),
            typeof(bool),
            typeof(Node<T>),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyPropertyKey HasErrorsPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasErrors),
            typeof(bool),
            typeof(Node<T>),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyPropertyKey HasWarningsPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasWarnings),
            typeof(bool),
            typeof(Node<T>),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Unlike the other flags this one is public and writable. While it is true, behavior
        /// offsets are pushed to the view model even when no drag is running.
        /// </summary>
        public static readonly DependencyProperty IsResizingProperty = DependencyProperty.Register("IsResizing",
            typeof(bool),
            typeof(Node<T>),
            new FrameworkPropertyMetadata(false));


        private const string DescriptionPresenterPartName = "PART_DescriptionPresenter";
        private const string DebugButtonPartName = "PART_DebugButton";
        /// <summary>
        /// Visible to subclasses; ContainerNode sets its ContentTemplate.
        /// </summary>
        private protected ContentControl? _descriptionPresenter;
        private Button? _debugButton;
        private readonly RepositionBehavior _repositionBehavior;

        private protected Node()
        {
            // Starts with unbounded minimum offsets, which UpdateBounds and
            // SyncPropertiesWithViewModel replace with the view model's MinX and MinY. The node
            // itself is the drag handle, and the cursor is not changed.
            _repositionBehavior = new Behaviors.RepositionBehavior
            {
                MinXOffset = double.NegativeInfinity,
                MinYOffset = double.NegativeInfinity,
                AllowDragOnXAxis = true,
                AllowDragOnYAxis = true,
                ElementForDragging = this,
                ChangeCursor = false
            };
            Interaction.GetBehaviors(this).Add(_repositionBehavior);
            // Attached once here and removed nowhere in this class, so mouse-up drops are handled
            // whether or not the node is active.
            PreviewMouseUp += HandlePreviewMouseUp;
        }

        public override RepositionBehavior RepositionBehavior => _repositionBehavior;

        public bool IsExecuting
        {
            get
            {
                return (bool)GetValue(IsExecutingPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(IsExecutingPropertyKey, value);
            }
        }

        public bool IsEffectivelyEnabled
        {
            get
            {
                return (bool)GetValue(IsEffectivelyEnabledPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(IsEffectivelyEnabledPropertyKey, value);
            }
        }

        public bool HasErrors
        {
            get
            {
                return (bool)GetValue(HasErrorsPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(HasErrorsPropertyKey, value);
            }
        }

        public bool HasWarnings
        {
            get
            {
                return (bool)GetValue(HasWarningsPropertyKey.DependencyProperty);
            }
            private set
            {
                SetValue(HasWarningsPropertyKey, value);
            }
        }

        public bool IsResizing
        {
            get
            {
                return (bool)GetValue(IsResizingProperty);
            }
            set
            {
                SetValue(IsResizingProperty, value);
            }
        }

        private protected override void FindTemplateParts()
        {
            base.FindTemplateParts();

            _descriptionPresenter = (ContentControl?)GetTemplateChild(DescriptionPresenterPartName);
            _debugButton = (Button?)GetTemplateChild(DebugButtonPartName);
        }

        private protected override void OnActivate(CompositeDisposable d)
        {
            base.OnActivate(d);

            // Each subscription made here has a matching removal in OnDeactivate.
            _repositionBehavior.PositionChanged += HandleRepositionBehaviorPositionChanged;
            _repositionBehavior.DragStateChanged += HandleRepositionBehaviorDragStateChanged;

            if (_flowchart is not null)
            {
                _flowchart.PropertyChanged += HandleFlowchartPropertyChanged;
            }

            if (_debugButton is not null)
            {
                _debugButton.Click += HandleDebugButtonClick;
            }
        }

        private protected override void OnDeactivate()
        {
            base.OnDeactivate();

            _repositionBehavior.PositionChanged -= HandleRepositionBehaviorPositionChanged;
            _repositionBehavior.DragStateChanged -= HandleRepositionBehaviorDragStateChanged;

            if (_flowchart is not null)
            {
                _flowchart.PropertyChanged -= HandleFlowchartPropertyChanged;
            }

            if (_debugButton is not null)
            {
                _debugButton.Click -= HandleDebugButtonClick;
            }
        }

        private protected override void ViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
            base.ViewModelPropertyChanged(e);

            if (e.PropertyName == nameof(ViewModel.AllowDrag))
            {
                // Drag permission applies to both axes together.
                RepositionBehavior.AllowDragOnXAxis = ViewModel!.AllowDrag;
                RepositionBehavior.AllowDragOnYAxis = ViewModel!.AllowDrag;
            }
            if (e.PropertyName == nameof(ViewModel.IsEffectivelyEnabled))
            {
                IsEffectivelyEnabled = ViewModel!.IsEffectivelyEnabled;
            }
            if (e.PropertyName == nameof(ViewModel.HasErrors))
            {
                HasErrors = ViewModel!.HasErrors;
            }
            if (e.PropertyName == nameof(ViewModel.HasWarnings))
            {
                HasWarnings = ViewModel!.HasWarnings;
            }
        }

        private protected override void UpdateBounds(BoundsChangedEventArgs e)
        {
            // Minimums are refreshed together with the position on each position change; size
            // changes are left to subclasses such as ContainerNode.
            if (e.IsPositionChanged)
            {
                RepositionBehavior.MinXOffset = ViewModel.MinX;
                RepositionBehavior.MinYOffset = ViewModel.MinY;

                RepositionBehavior.XOffset = ViewModel.X;
                RepositionBehavior.YOffset = ViewModel.Y;
            }
        }

        private protected override void SyncPropertiesWithViewModel()
        {
            base.SyncPropertiesWithViewModel();

            // Copies all mirrored state at once, where ViewModelPropertyChanged updates one
            // property at a time.
            RepositionBehavior.MinXOffset = ViewModel.MinX;
            RepositionBehavior.MinYOffset = ViewModel.MinY;

            RepositionBehavior.XOffset = ViewModel.X;
            RepositionBehavior.YOffset = ViewModel.Y;
            RepositionBehavior.AllowDragOnXAxis = ViewModel.AllowDrag;
            RepositionBehavior.AllowDragOnYAxis = ViewModel.AllowDrag;
            IsEffectivelyEnabled = ViewModel.IsEffectivelyEnabled;
            HasErrors = ViewModel.HasErrors;
            HasWarnings = ViewModel.HasWarnings;

            if (_descriptionPresenter is not null)
            {
                // The presenter gets the step object itself, so its template decides how the step
                // looks.
                _descriptionPresenter.Content = ViewModel.Step;
            }
        }

        /// <summary>
        /// Default double-click action; CommentNode overrides it to start editing instead.
        /// </summary>
        private protected virtual void DoubleLeftMouseDown() => ToggleBreakpoint();

        private protected void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click whose source is not a button counts, so double-clicking the
            // expand or debug button does not trigger it.
            if (e.ChangedButton == MouseButton.Left
                && e.ClickCount == 2
                && e.Source is not ButtonBase)
            {
                DoubleLeftMouseDown();
            }
        }

        private void HandleRepositionBehaviorPositionChanged(object sender, EventArgs e)
        {
            if (ViewModel is null)
            {
                return;
            }

            var isDragging = _repositionBehavior.IsDragging;
            var isResizing = IsResizing;

            // Offsets reach the view model only during a drag or resize. Outside those, changes to
            // the behavior's offsets, such as those made in UpdateBounds, are not written back by
            // this handler.
            if (isDragging || isResizing)
            {
                ViewModel.SetPosition(
                    (float)_repositionBehavior.XOffset,
                    (float)_repositionBehavior.YOffset);
            }
        }

        private void HandleRepositionBehaviorDragStateChanged(object sender, EventArgs e)
        {
            if (ViewModel is null)
            {
                return;
            }

            var isDragging = _repositionBehavior.IsDragging;
            // Container drop mode is decided once, when the drag starts: it needs
            // AllowDragOverContainer and either Ctrl key held at that moment. When the drag ends
            // the flag is left as it is, and DropOnFlowchart reads it on mouse-up.
            if (isDragging)
            {
                ViewModel.IsDraggingOverContainer = ViewModel.AllowDragOverContainer && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
            }
            ViewModel.IsDragging = isDragging;

        }

        private void HandlePreviewMouseUp(object sender, MouseButtonEventArgs e) => DropOnFlowchart(e);

        private void HandleFlowchartPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the executing-step change matters here. IsExecuting becomes true when that id
            // equals this node's step id, and is left unchanged when the node has no step.
            if (e.Property.Name == "CurrentExecutingStepId")
            {
                if (ViewModel?.Step is not null)
                {
                    IsExecuting = _flowchart.CurrentExecutingStepId == ViewModel.Step.Id;
                }
            }
        }

        private void HandleDebugButtonClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel?.Step is not null)
            {
                // Starts execution from this node's step, if the flowchart and its command exist.
                _flowchart?.StartByStepCommand?.Execute(ViewModel.Step);
            }
        }

        private void DropOnFlowchart(MouseButtonEventArgs e)
        {
            // Runs on every mouse-up but acts only after a drag that started in container drop
            // mode.
            if (ViewModel is null
                || !ViewModel.IsDraggingOverContainer)
            {
                return;
            }

            ViewModel.IsDragging = false;

            // The drop point is the node's position plus the cursor offset inside the node. For
            // example, X 100 and Y 50 with the cursor at (20, 10) give (120, 60).
            System.Windows.Point cursorOffset = e.GetPosition(this);
            // InvokeCommand passes the point to the view model's DropCommand, subject to its
            // CanExecute.
            Observable.Return(new System.Numerics.Vector2(ViewModel.X + (float)cursorOffset.X, ViewModel.Y + (float)cursorOffset.Y))
                .InvokeCommand(this, x => x.ViewModel.DropCommand);

            // Cleared after the drop, so later mouse-ups do nothing until another Ctrl drag
            // begins.
            ViewModel.IsDraggingOverContainer = false;
        }

        private void ToggleBreakpoint()
        {
            // Only a selected node with a step toggles a breakpoint, and the command is given no
            // parameter.
            if (ViewModel?.Step is null
                || !ViewModel.IsSelected)
            {
                return;
            }

            _flowchart?.ToggleBreakpointCommand?.Execute(null);
        }
    }
}
