/*
 * A connection point on a node that starts creating a link when the user drags away from it. A
 * left-button press sets the view model's IsMouseDown and captures the mouse. A move more than the
 * threshold from the control's center clears the flag, drops capture and runs
 * BeginConnectionCreationCommand. Releasing the button or leaving the control resets the flag. The
 * Style binding is re-read on each view-model sync and whenever ParentNode changes.
 * StrokeThickness is a dependency property that defaults to 0.
 */
using System;
using System.ComponentModel;
using System.Numerics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;

namespace UI.Controls.Flowchart
{
    public sealed class NodeConnector : Connector<NodeConnectorViewModel>
    {
        /// <summary>
        /// This is measured from the control's center in the control's own coordinates.
        /// </summary>
        private const float MinDragDistanceForConnectionCreation = 20.0f;

        private readonly RepositionBehavior _repositionBehavior;

        public NodeConnector()
        {
            // This uses the same unbounded, axis-locked setup as the arrow handle, but is created
            // with IsAttached false and keeps the default cursor and detach settings.
            _repositionBehavior = new RepositionBehavior
            {
                MinXOffset = double.NegativeInfinity,
                MinYOffset = double.NegativeInfinity,
                AllowDragOnXAxis = false,
                AllowDragOnYAxis = false,
                ElementForDragging = this,
                IsAttached = false
            };

            Interaction.GetBehaviors(this).Add(_repositionBehavior);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public override RepositionBehavior RepositionBehavior => _repositionBehavior;

        private protected override void OnActivate(CompositeDisposable d)
        {
            base.OnActivate(d);

            MouseMove += HandleMouseMove;
            MouseLeftButtonDown += HandleMouseLeftButtonDown;
            MouseLeftButtonUp += HandleMouseLeftButtonUp;
            MouseLeave += HandleMouseLeave;
        }

        private protected override void OnDeactivate()
        {
            base.OnDeactivate();

            MouseMove -= HandleMouseMove;
            MouseLeftButtonDown -= HandleMouseLeftButtonDown;
            MouseLeftButtonUp -= HandleMouseLeftButtonUp;
            MouseLeave -= HandleMouseLeave;
        }

        private protected override void ViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
            base.ViewModelPropertyChanged(e);

            // A new parent node can call for a different style, so the Style binding target is
            // refreshed.
            if (e.PropertyName == nameof(ViewModel.ParentNode))
                GetBindingExpression(StyleProperty).UpdateTarget();
        }

        private protected override void SyncPropertiesWithViewModel()
        {
            base.SyncPropertiesWithViewModel();

            GetBindingExpression(StyleProperty).UpdateTarget();
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            // Because the position is relative to this control, its center is (ActualWidth/2,
            // ActualHeight/2). For example, on a 30×30 control with its center at (15, 15), a
            // cursor at (15, 40) is 25 away and starts a connection, while one at (15, 30) is 15
            // away and does not.
            Point position = e.GetPosition(this);

            // Check if drag threshold is exceeded, and handle there the code.
            if (e.LeftButton == MouseButtonState.Pressed && ViewModel!.IsMouseDown &&
                Vector2.Distance(new Vector2((float)ActualWidth / 2, (float)ActualHeight / 2),
                new Vector2((float)position.X, (float)position.Y)) > MinDragDistanceForConnectionCreation)
            {
                // Capture is released before starting the connection so the link being created can
                // receive the following mouse events; the mouse-down state is cleared so the command
                // runs only once per press.
                ViewModel!.IsMouseDown = false;
                ReleaseMouseCapture();
                // Subscribe starts the command's observable without waiting for its result.
                ViewModel!.BeginConnectionCreationCommand.Execute().Subscribe();
            }
        }

        private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel!.IsMouseDown = true;
            // Capture keeps move events coming to this control while the button is held.
            CaptureMouse();
        }

        private void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewModel!.IsMouseDown = false;

            ReleaseMouseCapture();
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            // Reset the mouse status to be not down anymore.
            ViewModel!.IsMouseDown = false;
        }

        /// <summary>
        /// With the 0.0 default, no thickness applies until a style or binding sets one.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(NodeConnector),
            new FrameworkPropertyMetadata(0.0));
    }
}
