/*
 * Base for flowchart connectors that keeps each control centered on its view model's
 * CenterPosOnCanvas. Bounds updates, view-model syncs and size changes all recompute the top-left
 * corner and pass it to the RepositionBehavior that the subclass supplies. The size-change handler
 * is added on activation and removed on deactivation.
 */
using System.Reactive.Disposables;
using System.Windows;
using UI.Behaviors;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels.Connectors;

namespace UI.Controls.Flowchart
{
    public abstract class Connector<T> : FlowchartItem<T> where T : ConnectorViewModel
    {
        private protected override void OnActivate(CompositeDisposable d)
        {
            base.OnActivate(d);

            base.SizeChanged += HandleSizeChanged;
        }

        private protected override void OnDeactivate()
        {
            base.OnDeactivate();

            base.SizeChanged -= HandleSizeChanged;
        }

        private protected override void UpdateBounds(BoundsChangedEventArgs e)
        {
            base.UpdateBounds(e);
            UpdateControlPositionFromViewModel();
        }

        private protected override void SyncPropertiesWithViewModel()
        {
            base.SyncPropertiesWithViewModel();
            UpdateControlPositionFromViewModel();
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateControlPositionFromViewModel();
        }

        private void UpdateControlPositionFromViewModel()
        {
            // For example, a center of (100, 50) and a 20×10 control give a top-left corner of
            // (90, 45).
            double xPos = ViewModel.CenterPosOnCanvas.X - (ActualWidth / 2);
            double yPos = ViewModel.CenterPosOnCanvas.Y - (ActualHeight / 2);

            // When the subclass returns no behavior, the control is not moved.
            RepositionBehavior?.MoveTo(xPos, yPos, false);
        }
    }
}
