/*
 * A start node that sizes its width to its content and reports that width to its view model. It
 * replaces SingleNode's activation and deactivation without calling them, so none of the
 * resize-thumb wiring, the base size handler or the header template setup runs for it.
 */
using System;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Controls.Flowchart
{
    public sealed class StartNode : SingleNode
    {
        #region Constructors
        #endregion

        #region Private/Protected Methods

        /// <summary>
        /// base.OnActivate is not called, so only this size handler is hooked.
        /// </summary>
        private protected override void OnActivate(System.Reactive.Disposables.CompositeDisposable d)
        {
            SizeChanged += HandleSizeChanged;
        }

        private protected override void OnDeactivate()
        {
            SizeChanged -= HandleSizeChanged;
        }

        private protected override void SyncPropertiesWithViewModel()
        {
            base.SyncPropertiesWithViewModel();

            // NaN makes the width automatic, so the control takes its content's width instead of
            // the stored one.
            Width = Double.NaN;
        }

        private void HandleSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Only the width is taken from layout; the view model keeps its own height.
            ViewModel.SetSize((float)ActualWidth, ViewModel.Height);
        }
        #endregion
    }
}
