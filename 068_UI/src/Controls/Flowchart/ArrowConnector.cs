/*
 * A drag handle for an arrow on the flowchart canvas that hands drags to its view model. The
 * constructor attaches a RepositionBehavior with both drag axes switched off, so the behavior does
 * not move the element itself. Activation hooks the mouse handlers and deactivation unhooks them.
 * Pressing sets IsDragging and captures the mouse, each left-button move sends canvas coordinates
 * to MoveOnDragCommand, and releasing clears the flag and drops capture.
 */
using System.Numerics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;
using UI.Flowchart.ViewModels.Connectors;

namespace UI.Controls.Flowchart
{
    public sealed class ArrowConnector : Connector<ArrowConnectorViewModel>
    {
        private readonly RepositionBehavior _repositionBehavior;

        public ArrowConnector()
        {
            // Negative-infinity minimums leave the offsets with no lower bound.
            _repositionBehavior = new RepositionBehavior
            {
                MinXOffset = double.NegativeInfinity,
                MinYOffset = double.NegativeInfinity,
                AllowDragOnXAxis = false,
                AllowDragOnYAxis = false,
                ElementForDragging = this,
                DetachOffset = 15,
                ChangeCursor = false
            };

            // Adding the behavior to the Interaction collection is what attaches it to this
            // element.
            Interaction.GetBehaviors(this).Add(_repositionBehavior);
        }

        public override RepositionBehavior RepositionBehavior => _repositionBehavior;

        private protected override void OnActivate(CompositeDisposable d)
        {
            base.OnActivate(d);

            PreviewMouseDown += HandlePreviewMouseDown;
            MouseUp += HandleMouseUp;
            MouseMove += HandleMouseMove;
        }

        private protected override void OnDeactivate()
        {
            base.OnDeactivate();

            PreviewMouseDown -= HandlePreviewMouseDown;
            MouseUp -= HandleMouseUp;
            MouseMove -= HandleMouseMove;
        }

        private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                ViewModel!.IsDragging = true;

            // Capture is taken for any button, but only the left button sets IsDragging.
            CaptureMouse();
        }

        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The flag stays set while the left button is still held, for example when only the
            // right button is released.
            if (e.LeftButton != MouseButtonState.Pressed)
                ViewModel!.IsDragging = false;

            ReleaseMouseCapture();
        }

        private async void HandleMouseMove(object sender, MouseEventArgs e)
        {
            // Moves without the left button, or before a flowchart or view model is present, are
            // ignored.
            if (e.LeftButton != MouseButtonState.Pressed || _flowchart == null || ViewModel == null)
                return;

            // The position is taken relative to the flowchart canvas rather than this control, and
            // it is narrowed to float for Vector2.
            Point currentPosition = e.GetPosition(_flowchart.Canvas);
            await ViewModel.MoveOnDragCommand.Execute(new Vector2((float)currentPosition.X, (float)currentPosition.Y));
        }
    }
}
