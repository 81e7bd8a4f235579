/*
 * Positions a Popup just below its PlacementTarget with the right edges of the popup and the
 * target lined up. It also limits the popup's height to the space between the target's bottom edge
 * and the bottom of the primary screen. Placement is forced to Relative on attach, and the offsets
 * and MaxHeight are recomputed on each Opened event, so they follow the target's current size and
 * position. Only the BottomRight value has an effect.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Microsoft.Xaml.Behaviors;

namespace UI.Behaviors
{
    public class PopupCustomPlacementBehavior : Behavior<Popup>
    {
        public static readonly DependencyProperty PopupCustomPlacementProperty =
          DependencyProperty.Register(
            nameof(PopupCustomPlacement),
            typeof(PopupCustomPlacement),
            typeof(PopupCustomPlacementBehavior),
            new PropertyMetadata(PopupCustomPlacement.BottomRight));

        public PopupCustomPlacementBehavior()
        {
        }

        public PopupCustomPlacement PopupCustomPlacement
        {
            get => (PopupCustomPlacement)GetValue(PopupCustomPlacementProperty);
            set => SetValue(PopupCustomPlacementProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Relative placement measures HorizontalOffset and VerticalOffset from the target's
            // top-left corner, which the offsets computed below rely on.
            AssociatedObject.Placement = PlacementMode.Relative;
            AssociatedObject.Opened += HandlePopupOpened;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Opened -= HandlePopupOpened;
        }

        private void HandlePopupOpened(object sender, EventArgs e)
        {
            AlignPopup();
        }

        private void AlignPopup()
        {
            if (PopupCustomPlacement == PopupCustomPlacement.BottomRight)
            {
                AlignPopupToBottomRight();
            }
        }

        private void AlignPopupToBottomRight()
        {
            UIElement placementTarget = AssociatedObject.PlacementTarget;
            UIElement child = AssociatedObject.Child;

            if (placementTarget != null && child != null)
            {
                DpiScale dpiScale = VisualTreeHelper.GetDpi(VisualTreeHelper.GetParent(placementTarget) as Visual);

                AssociatedObject.VerticalOffset = placementTarget.RenderSize.Height;
                // Lines up the right edges: a target 100 units wide with a child 160 units wide
                // gives an offset of -60.
                AssociatedObject.HorizontalOffset = placementTarget.RenderSize.Width - child.RenderSize.Width;

                Point screenPoint = placementTarget.PointToScreen(new Point(0, placementTarget.RenderSize.Height));
                // PointToScreen returns device pixels while PrimaryScreenHeight is in
                // device-independent units, hence the scaling. At DpiScaleY 1.5, a 720-unit screen
                // is 1080 pixels; with the target's bottom at pixel 600, that leaves 480 pixels,
                // which is 320 units.
                double maxHeight = (SystemParameters.PrimaryScreenHeight * dpiScale.DpiScaleY - screenPoint.Y) / dpiScale.DpiScaleY;

                AssociatedObject.MaxHeight = maxHeight;
            }
        }
    }
}
