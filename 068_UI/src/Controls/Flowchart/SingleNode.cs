/*
 * A flowchart node control that the user can resize from four corner thumbs. Activation hooks the
 * thumbs and a size handler, and deactivation unhooks them. During a drag each corner handler
 * clamps the new size and offset and writes Width and Height. The size handler then sends the
 * rendered size to the view model while IsResizing is set. In the other direction, sizes from the
 * view model are pushed into Width and Height when bounds change or properties sync.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using VALVINOR.Logic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using VALVINOR.Core.Base;
using System.ComponentModel;
using UI.Flowchart.ViewModels.StepNodes;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using UI.Controls.Flowchart.Automation;
using UI.Behaviors;
using UI.Flowchart.Models;

namespace UI.Controls.Flowchart
{
    /// <summary>
    /// The template must name its four corner thumbs with these part names. If any one is missing,
    /// no resize handlers are hooked.
    /// </summary>
    [TemplatePart(Name = TopLeftResizeThumbPartName, Type = typeof(Thumb))]
    [TemplatePart(Name = TopRightResizeThumbPartName, Type = typeof(Thumb))]
    [TemplatePart(Name = BottomLeftResizeThumbPartName, Type = typeof(Thumb))]
    [TemplatePart(Name = BottomRightResizeThumbPartName, Type = typeof(Thumb))]
    public class SingleNode : Node<SingleNodeViewModel>
    {
        #region Constants

        private const string TopLeftResizeThumbPartName = "PART_TopLeftResizeThumb";
        private const string TopRightResizeThumbPartName = "PART_TopRightResizeThumb";
        private const string BottomLeftResizeThumbPartName = "PART_BottomLeftResizeThumb";
        private const string BottomRightResizeThumbPartName = "PART_BottomRightResizeThumb";

        #endregion

        #region Fields

        private Thumb _topLeftResizeThumb;
        private Thumb _topRightResizeThumb;
        private Thumb _bottomLeftResizeThumb;
        private Thumb _bottomRightResizeThumb;

        /// <summary>
        /// Drag state set when a resize starts and updated by every delta. It holds the working
        /// size and the furthest the left and top edges may move before the node would shrink below
        /// its minimum size.
        /// </summary>
        private double _dragWidth;
        private double _dragHeight;
        private double _dragMaxX;
        private double _dragMaxY;

        #endregion

        #region Constructors

        /// <summary>
        /// Mouse-down is watched with the preview event, which is raised before child elements
        /// handle the press.
        /// </summary>
        public SingleNode()
        {
            AllowDrop = false;
            PreviewMouseDown += HandlePreviewMouseDown;
        }

        #endregion

        #region Private/Protected Methods

        /// <summary>
        /// GetTemplateChild returns null for a missing part, and the bind and unbind methods check
        /// for that before using the thumbs.
        /// </summary>
        private protected override void FindTemplateParts()
        {
            base.FindTemplateParts();

            _topLeftResizeThumb = (Thumb)GetTemplateChild(TopLeftResizeThumbPartName);
            _topRightResizeThumb = (Thumb)GetTemplateChild(TopRightResizeThumbPartName);
            _bottomLeftResizeThumb = (Thumb)GetTemplateChild(BottomLeftResizeThumbPartName);
            _bottomRightResizeThumb = (Thumb)GetTemplateChild(BottomRightResizeThumbPartName);
        }

        /// <summary>
        /// The thumbs are hooked here rather than when the template is applied, and OnDeactivate
        /// undoes each hook.
        /// </summary>
        private protected override void OnActivate(CompositeDisposable d)
        {
            base.OnActivate(d);

            SizeChanged += HandelSizeChanged;
            SetResizeThumbsBindings();

            // Header template must be assigned here because it's a static and would break multiple flowcharts running
            if (_descriptionPresenter != null && _flowchart != null)
                _descriptionPresenter.ContentTemplate = _flowchart.SingleNodeHeaderTemplate;
        }

        /// <summary>
        /// Detaches the exact handlers added in OnActivate, so a control that is deactivated and
        /// activated again does not receive events twice.
        /// </summary>
        private protected override void OnDeactivate()
        {
            base.OnDeactivate();

            SizeChanged -= HandelSizeChanged;
            RemoveResizeThumbsBindings();
        }

        private protected override void ViewModelPropertyChanged(PropertyChangedEventArgs e)
        {
            base.ViewModelPropertyChanged(e);
        }

        /// <summary>
        /// Only a size change copies the view model's size into Width and Height; a pure move
        /// leaves them alone.
        /// </summary>
        private protected override void UpdateBounds(BoundsChangedEventArgs e)
        {
            base.UpdateBounds(e);
            
            if (e.IsSizeChanged) {
                Width = ViewModel.Width;
                Height = ViewModel.Height;
            }
        }
        
        private protected override void SyncPropertiesWithViewModel()
        {
            base.SyncPropertiesWithViewModel();

            // Rounding to two decimals ignores tiny float differences. For example, a view-model
            // width of 120.004 and an ActualWidth of 120.0 both round to 120.00, so Width is not
            // reset. A width of zero or less leaves the layout size as it is. MaxWidth is lifted
            // so that a cap cannot clip the stored width.
            if (ViewModel.Width > 0 &&
                Math.Round(ViewModel.Width, 2) != Math.Round(ActualWidth, 2))
            {
                MaxWidth = double.PositiveInfinity;
                Width = ViewModel.Width;
            }

            if (ViewModel.Height > 0 &&
                Math.Round(ViewModel.Height, 2) != Math.Round(ActualHeight, 2))
            {
                MaxHeight = double.PositiveInfinity;
                Height = ViewModel.Height;
            }
        }

        /// <summary>
        /// Layout changes outside a drag are not written back. Only thumb-driven resizes update the
        /// view model's size.
        /// </summary>
        private void HandelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ViewModel == null)
                return;

            if (IsResizing)
                ViewModel.SetSize((float)ActualWidth, (float)ActualHeight);
        }

        private void SetResizeThumbsBindings()
        {
            if (_topLeftResizeThumb == null || _topRightResizeThumb == null ||
                _bottomLeftResizeThumb == null || _bottomRightResizeThumb == null)
                return;

            _topLeftResizeThumb.DragStarted += HandleDragStarted;
            _topRightResizeThumb.DragStarted += HandleDragStarted;
            _bottomLeftResizeThumb.DragStarted += HandleDragStarted;
            _bottomRightResizeThumb.DragStarted += HandleDragStarted;

            _topLeftResizeThumb.DragDelta += HandleTopLeftDragDelta;
            _topRightResizeThumb.DragDelta += HandleTopRightDragDelta;
            _bottomLeftResizeThumb.DragDelta += HandleBottomLeftDragDelta;
            _bottomRightResizeThumb.DragDelta += HandleBottomRightDragDelta;

            _topLeftResizeThumb.DragCompleted += HandleDragCompleted;
            _topRightResizeThumb.DragCompleted += HandleDragCompleted;
            _bottomLeftResizeThumb.DragCompleted += HandleDragCompleted;
            _bottomRightResizeThumb.DragCompleted += HandleDragCompleted;
        }

        private void RemoveResizeThumbsBindings()
        {
            if (_topLeftResizeThumb == null || _topRightResizeThumb == null ||
                _bottomLeftResizeThumb == null || _bottomRightResizeThumb == null)
                return;

            _topLeftResizeThumb.DragStarted -= HandleDragStarted;
            _topRightResizeThumb.DragStarted -= HandleDragStarted;
            _bottomLeftResizeThumb.DragStarted -= HandleDragStarted;
            _bottomRightResizeThumb.DragStarted -= HandleDragStarted;

            _topLeftResizeThumb.DragDelta -= HandleTopLeftDragDelta;
            _topRightResizeThumb.DragDelta -= HandleTopRightDragDelta;
            _bottomLeftResizeThumb.DragDelta -= HandleBottomLeftDragDelta;
            _bottomRightResizeThumb.DragDelta -= HandleBottomRightDragDelta;

            _topLeftResizeThumb.DragCompleted -= HandleDragCompleted;
            _topRightResizeThumb.DragCompleted -= HandleDragCompleted;
            _bottomLeftResizeThumb.DragCompleted -= HandleDragCompleted;
            _bottomRightResizeThumb.DragCompleted -= HandleDragCompleted;
        }

        /// <summary>
        /// Width and Height are pinned to the rendered size so the deltas start from real numbers
        /// instead of an automatic size. MaxWidth and MaxHeight are lifted so that growth is not
        /// capped.
        /// </summary>
        private void HandleDragStarted(object sender, DragStartedEventArgs e)
        {
            IsResizing = true;
            ViewModel.IsResizing = true;

            Width = this.ActualWidth;
            Height = this.ActualHeight;
            MaxWidth = double.PositiveInfinity;
            MaxHeight = double.PositiveInfinity;

            // The left edge may move right until the width reaches MinWidth. For example, with
            // XOffset 100, ActualWidth 200 and MinWidth 50, _dragMaxX is 250.
            _dragMaxX = RepositionBehavior.XOffset + this.ActualWidth - MinWidth;
            _dragMaxY = RepositionBehavior.YOffset + this.ActualHeight - MinHeight;
            _dragWidth = this.ActualWidth;
            _dragHeight = this.ActualHeight;
        }

        private void HandleTopLeftDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The offset is clamped first, and the width changes only by the distance the edge
            // really moved. Continuing the example, a HorizontalChange of +180 is clamped from 280
            // to 250, so the edge moves 150 and the width becomes 200 - 150 = 50 without moving
            // the right edge.
            var actualXOffset = Math.Clamp(RepositionBehavior.XOffset + e.HorizontalChange, RepositionBehavior.MinXOffset, _dragMaxX);
            var actualYOffset = Math.Clamp(RepositionBehavior.YOffset + e.VerticalChange, RepositionBehavior.MinYOffset, _dragMaxY);
            var actualHorizontalChange = actualXOffset - RepositionBehavior.XOffset;
            var actualVerticalChange = actualYOffset - RepositionBehavior.YOffset;

            _dragWidth = Math.Clamp(_dragWidth - actualHorizontalChange, MinWidth, double.PositiveInfinity);
            _dragHeight = Math.Clamp(_dragHeight - actualVerticalChange, MinHeight, double.PositiveInfinity);
            RepositionBehavior.XOffset = actualXOffset;
            RepositionBehavior.YOffset = actualYOffset;

            Width = _dragWidth;
            Height = _dragHeight;
        }

        /// <summary>
        /// The right edge moves freely, so the width just follows the delta. The top edge uses the
        /// same clamped-offset rule as the top-left corner.
        /// </summary>
        private void HandleTopRightDragDelta(object sender, DragDeltaEventArgs e)
        {
            var actualYOffset = Math.Clamp(RepositionBehavior.YOffset + e.VerticalChange, RepositionBehavior.MinYOffset, _dragMaxY);
            var actualVerticalChange = actualYOffset - RepositionBehavior.YOffset;

            _dragWidth = Math.Clamp(_dragWidth + e.HorizontalChange, MinWidth, double.PositiveInfinity);
            _dragHeight = Math.Clamp(_dragHeight - actualVerticalChange, MinHeight, double.PositiveInfinity);
            RepositionBehavior.YOffset = actualYOffset;

            Width = _dragWidth;
            Height = _dragHeight;
        }

        private void HandleBottomLeftDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The offset is clamped first, and the width is then changed by exactly the amount the
            // offset really moved, the same way as for the top-left corner.
            var actualXOffset = Math.Clamp(RepositionBehavior.XOffset + e.HorizontalChange, RepositionBehavior.MinXOffset, _dragMaxX);
            var actualHorizontalChange = actualXOffset - RepositionBehavior.XOffset;
            _dragWidth = Math.Clamp(_dragWidth - actualHorizontalChange, MinWidth, double.PositiveInfinity);
            _dragHeight = Math.Clamp(_dragHeight + e.VerticalChange, MinHeight, double.PositiveInfinity);
            RepositionBehavior.XOffset = actualXOffset;

            Width = _dragWidth;
            Height = _dragHeight;
        }

        /// <summary>
        /// Neither offset moves for the bottom-right corner, so only the minimum size bounds the
        /// change.
        /// </summary>
        private void HandleBottomRightDragDelta(object sender, DragDeltaEventArgs e)
        {
            _dragWidth = Math.Clamp(_dragWidth + e.HorizontalChange, MinWidth, double.PositiveInfinity);
            _dragHeight = Math.Clamp(_dragHeight + e.VerticalChange, MinHeight, double.PositiveInfinity);

            Width = _dragWidth;
            Height = _dragHeight;
        }

        /// <summary>
        /// The size was already sent to the view model during the drag, so finishing only clears
        /// the resize flags.
        /// </summary>
        private void HandleDragCompleted(object sender, DragCompletedEventArgs e)
        {
            IsResizing = false;
            ViewModel.IsResizing = false;
        }
        #endregion
    }
}
