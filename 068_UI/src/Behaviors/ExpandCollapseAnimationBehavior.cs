/*
 * Animates the attached element's Margin so that it slides upward out of its slot when IsExpanded
 * turns false and returns to its original margin when IsExpanded turns true. The margin read at
 * attach time serves as the expanded state. Each state change, and the Loaded event, sets the
 * target of the single key frame and restarts the same spline animation on MarginProperty. Changes
 * that arrive before the behavior is attached are ignored, so the Loaded handler is what applies
 * the starting state. Only the Top direction produces an animation.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

using Microsoft.Xaml.Behaviors;

namespace UI.Behaviors
{
    public sealed class ExpandCollapseAnimationBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty IsExpandedProperty =
          DependencyProperty.Register(
            nameof(IsExpanded),
            typeof(bool),
            typeof(ExpandCollapseAnimationBehavior),
            new PropertyMetadata(false, IsExpandedPropertyChanged));

        public static readonly DependencyProperty ExpandCollapseDirectionProperty =
          DependencyProperty.Register(
            nameof(ExpandCollapseDirection),
            typeof(ExpandCollapseDirection),
            typeof(ExpandCollapseAnimationBehavior),
            new PropertyMetadata(ExpandCollapseDirection.Top));

        private Thickness _initialMargin;
        /// <summary>
        /// One key frame inside _animation, reused for every run; its Value is overwritten with the
        /// destination margin before each BeginAnimation call.
        /// </summary>
        private readonly SplineThicknessKeyFrame _keyFrame;
        private readonly ThicknessAnimationUsingKeyFrames _animation;

        private static KeySpline AnimationKeySpline = new KeySpline(0.25, 0.1, 0.25, 1.0);

        private static KeyTime AnimationKeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300.0));

        public ExpandCollapseAnimationBehavior()
        {
            _keyFrame = new SplineThicknessKeyFrame
            {
                KeySpline = AnimationKeySpline,
                KeyTime = AnimationKeyTime
            };

            _animation = new ThicknessAnimationUsingKeyFrames();
            _animation.KeyFrames.Add(_keyFrame);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public ExpandCollapseDirection ExpandCollapseDirection
        {
            get => (ExpandCollapseDirection)GetValue(ExpandCollapseDirectionProperty);
            set => SetValue(ExpandCollapseDirectionProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // This is the only place the margin is read, so the expanded margin is whatever the
            // element had at attach time.
            _initialMargin = AssociatedObject.Margin;
            AssociatedObject.Loaded += HandleAssociatedObjectLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= HandleAssociatedObjectLoaded;
        }

        private static void IsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ExpandCollapseAnimationBehavior)d;
            behavior.ExpandCollapse();
        }

        private void ExpandCollapse()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // Any other ExpandCollapseDirection value leaves the margin untouched.
            if (ExpandCollapseDirection == ExpandCollapseDirection.Top)
            {
                ExpandCollapseTop();
            }
        }

        private void ExpandCollapseTop()
        {
            if (IsExpanded)
            {
                _animation.KeyFrames[0].Value = GetExpandTopMargin();
                AssociatedObject.BeginAnimation(FrameworkElement.MarginProperty, _animation);
            }
            else
            {
                _animation.KeyFrames[0].Value = GetCollapseTopMargin();
                AssociatedObject.BeginAnimation(FrameworkElement.MarginProperty, _animation);
            }
        }

        private Thickness GetExpandTopMargin()
        {
            return _initialMargin;
        }

        private Thickness GetCollapseTopMargin()
        {
            // Moves the top edge up by the element's height plus both vertical margins. For
            // example, with ActualHeight 40, Top 10 and Bottom 5, the collapsed margin has Top
            // -55, while Left, Right and Bottom keep their captured values.
            return new Thickness(_initialMargin.Left, -(AssociatedObject.ActualHeight + _initialMargin.Top + _initialMargin.Bottom), _initialMargin.Right, _initialMargin.Bottom);
        }

        private void HandleAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Applies the current IsExpanded value once layout has run, so that ActualHeight is
            // known when the collapsed margin is computed.
            ExpandCollapse();
        }
    }
}
