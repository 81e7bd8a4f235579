/*
 * Moves the attached element through a TranslateTransform that it installs as the element's
 * RenderTransform. The element can be moved by dragging a separate handle element, or by calling
 * MoveTo with or without an animation. XOffset and YOffset are the public position: setting them
 * clamps the value into the Min/Max range, writes it to the transform and raises PositionChanged.
 * Animations run on the transform itself, and each tick flows back into XOffset and YOffset
 * through the transform's Changed event. While an axis animates, its flag turns off clamping and
 * stops SetXOffset/SetYOffset from overriding the running animation.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Xaml.Behaviors;

using UI.Styles;

namespace UI.Behaviors
{
    public sealed class RepositionBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Each new value passes through CoerceXOffset and then reaches the transform through
        /// HandleXOffsetPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty XOffsetProperty =
          DependencyProperty.Register(
            nameof(XOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(default(double), HandleXOffsetPropertyChanged, CoerceXOffset));

        public static readonly DependencyProperty YOffsetProperty =
          DependencyProperty.Register(
            nameof(YOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(default(double), HandleYOffsetPropertyChanged, CoerceYOffset));

        /// <summary>
        /// Read-only from outside; it records the last destination and is written only by
        /// SetXOffset and BeginAnimationXOffset.
        /// </summary>
        public static readonly DependencyPropertyKey TargetXOffsetPropertyKey =
          DependencyProperty.RegisterReadOnly(
            nameof(TargetXOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(default(double)));

        public static readonly DependencyPropertyKey TargetYOffsetPropertyKey =
          DependencyProperty.RegisterReadOnly(
            nameof(TargetYOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(default(double)));

        public static readonly DependencyProperty MinXOffsetProperty =
          DependencyProperty.Register(
            nameof(MinXOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(default(double)));

        public static readonly DependencyProperty MinYOffsetProperty =
          DependencyProperty.Register(
            nameof(MinYOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(default(double)));

        /// <summary>
        /// Defaults to positive infinity, so X has no upper bound unless one is set. MinXOffset
        /// defaults to 0, so negative offsets are clamped to 0 by default.
        /// </summary>
        public static readonly DependencyProperty MaxXOffsetProperty =
          DependencyProperty.Register(
            nameof(MaxXOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(double.PositiveInfinity));

        public static readonly DependencyProperty MaxYOffsetProperty =
          DependencyProperty.Register(
            nameof(MaxYOffset),
            typeof(double),
            typeof(RepositionBehavior),
            new PropertyMetadata(double.PositiveInfinity));

        public static readonly DependencyProperty AllowDragOnXAxisProperty =
          DependencyProperty.Register(
            nameof(AllowDragOnXAxis),
            typeof(bool),
            typeof(RepositionBehavior),
            new PropertyMetadata(false));

        public static readonly DependencyProperty AllowDragOnYAxisProperty =
          DependencyProperty.Register(
            nameof(AllowDragOnYAxis),
            typeof(bool),
            typeof(RepositionBehavior),
            new PropertyMetadata(false));

        /// <summary>
        /// The callback runs only when the value actually changes, so DragStateChanged fires once
        /// when a drag starts and once when it ends.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
          DependencyProperty.Register(
            nameof(IsDragging),
            typeof(bool),
            typeof(RepositionBehavior),
            new PropertyMetadata(false, (d, _) => ((RepositionBehavior)d).DragStateChanged?.Invoke(d, EventArgs.Empty)));

        public static readonly DependencyProperty ElementForDraggingProperty =
          DependencyProperty.Register(
            nameof(ElementForDragging),
            typeof(FrameworkElement),
            typeof(RepositionBehavior),
            new PropertyMetadata(null, HandleElementForDraggingPropertyChanged));

        public static readonly DependencyProperty AnimationKeySplineProperty =
          DependencyProperty.Register(
            nameof(AnimationKeySpline),
            typeof(KeySpline),
            typeof(RepositionBehavior),
            new PropertyMetadata(new KeySpline(0.25, 0.1, 0.25, 1.0)));

        /// <summary>
        /// A new value is copied into the shared key frame by
        /// HandleAnimationKeyTimePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty AnimationKeyTimeProperty =
          DependencyProperty.Register(
            nameof(AnimationKeyTime),
            typeof(KeyTime),
            typeof(RepositionBehavior),
            new PropertyMetadata(KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300.0)), HandleAnimationKeyTimePropertyChanged));

        /// <summary>
        /// The press point relative to AssociatedObject; subtracting it during a drag keeps that
        /// point under the pointer.
        /// </summary>
        private Point _clickPosition;
        /// <summary>
        /// Becomes true once the pointer has moved DetachOffset away from where the drag began.
        /// </summary>
        private bool _isDetached;
        /// <summary>
        /// True from the start of that axis's animation until its Completed event. While it is set,
        /// coercion passes values through unchanged and SetXOffset does nothing.
        /// </summary>
        private bool _isXOffsetBeingAnimated;
        private bool _isYOffsetBeingAnimated;
        private readonly TranslateTransform _targetTransform;
        private readonly SplineDoubleKeyFrame _keyFrame;
        private readonly DoubleAnimationUsingKeyFrames _xAnimation;
        private readonly DoubleAnimationUsingKeyFrames _yAnimation;

        public double XOffset
        {
            get => (double)GetValue(XOffsetProperty);
            set => SetValue(XOffsetProperty, value);
        }

        public double YOffset
        {
            get => (double)GetValue(YOffsetProperty);
            set => SetValue(YOffsetProperty, value);
        }

        public double TargetXOffset
        {
            get => (double)GetValue(TargetXOffsetPropertyKey.DependencyProperty);
            private set => SetValue(TargetXOffsetPropertyKey, value);
        }

        public double TargetYOffset
        {
            get => (double)GetValue(TargetYOffsetPropertyKey.DependencyProperty);
            private set => SetValue(TargetYOffsetPropertyKey, value);
        }

        public double MinXOffset
        {
            get => (double)GetValue(MinXOffsetProperty);
            set => SetValue(MinXOffsetProperty, value);
        }

        public double MinYOffset
        {
            get => (double)GetValue(MinYOffsetProperty);
            set => SetValue(MinYOffsetProperty, value);
        }

        public double MaxXOffset
        {
            get => (double)GetValue(MaxXOffsetProperty);
            set => SetValue(MaxXOffsetProperty, value);
        }

        public double MaxYOffset
        {
            get => (double)GetValue(MaxYOffsetProperty);
            set => SetValue(MaxYOffsetProperty, value);
        }

        public bool AllowDragOnXAxis
        {
            get => (bool)GetValue(AllowDragOnXAxisProperty);
            set => SetValue(AllowDragOnXAxisProperty, value);
        }

        public bool AllowDragOnYAxis
        {
            get => (bool)GetValue(AllowDragOnYAxisProperty);
            set => SetValue(AllowDragOnYAxisProperty, value);
        }

        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            set => SetValue(IsDraggingProperty, value);
        }

        public FrameworkElement ElementForDragging
        {
            get => (FrameworkElement)GetValue(ElementForDraggingProperty);
            set => SetValue(ElementForDraggingProperty, value);
        }

        public KeySpline AnimationKeySpline
        {
            get => (KeySpline)GetValue(AnimationKeySplineProperty);
            set => SetValue(AnimationKeySplineProperty, value);
        }

        public KeyTime AnimationKeyTime
        {
            get => (KeyTime)GetValue(AnimationKeyTimeProperty);
            set => SetValue(AnimationKeyTimeProperty, value);
        }

        /// <summary>
        /// Whether the grab and drag cursors are set on the handle.
        /// </summary>
        public bool ChangeCursor { get; set; } = true;

        /// <summary>
        /// How far the pointer must move after the press before the element follows it.
        /// </summary>
        public double DetachOffset { get; set; }

        /// <summary>
        /// Whether the handle's mouse handlers are attached, so the user can drag the element.
        /// Set before the behavior is attached.
        /// </summary>
        public bool IsAttached { get; set; } = true;

        /// <summary>
        /// Raised after XOffset or YOffset changed.
        /// </summary>
        public event EventHandler PositionChanged;

        public event EventHandler DragStateChanged;

        public RepositionBehavior()
        {
            _targetTransform = new TranslateTransform();
            // Every change to X or Y, including each animation tick, is copied back into XOffset
            // and YOffset.
            _targetTransform.Changed += HandleTargetTransformChanged;

            // Built from the properties' values at construction, which are the registered
            // defaults; this one key frame is added to both animations.
            _keyFrame = new SplineDoubleKeyFrame
            {
                KeySpline = AnimationKeySpline,
                KeyTime = AnimationKeyTime,
            };

            _xAnimation = new DoubleAnimationUsingKeyFrames();
            _xAnimation.KeyFrames.Add(_keyFrame);
            _xAnimation.Completed += XAnimation_Completed;

            _yAnimation = new DoubleAnimationUsingKeyFrames();
            _yAnimation.KeyFrames.Add(_keyFrame);
            _yAnimation.Completed += YAnimation_Completed;
        }

        public TranslateTransform TargetTransform => _targetTransform;

        protected override void OnAttached()
        {
            base.OnAttached();

            AttachEventHandlersToElementForDragging();
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            // Replaces whatever RenderTransform the element had before.
            AssociatedObject.RenderTransform = _targetTransform;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            DetachEventHandlersToElementForDragging();
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
        }

        /// <summary>
        /// An animated move clamps each target first and skips any axis that is already there; a
        /// plain move goes through the offset properties and their coercion.
        /// </summary>
        public void MoveTo(double x, double y, bool isAnimated)
        {
            if (isAnimated)
            {
                BeginAnimationXOffset(x);
                BeginAnimationYOffset(y);
                return;
            }

            XOffset = x;
            YOffset = y;
        }

        private void SetXOffset(double x)
        {
            // Returns early when the transform already has the value, as happens when the change
            // came from HandleTargetTransformChanged. It also returns early during an X animation,
            // whose ticks drive XOffset rather than the reverse.
            if (_targetTransform.X == x || _isXOffsetBeingAnimated)
            {
                return;
            }

            TargetXOffset = x;
            // A finished animation keeps holding its end value, so it must be removed before the
            // local X value can show.
            _targetTransform.BeginAnimation(TranslateTransform.XProperty, null);
            _targetTransform.X = x;
        }

        private void SetYOffset(double y)
        {
            if (_targetTransform.Y == y || _isYOffsetBeingAnimated)
            {
                return;
            }

            TargetYOffset = y;
            _targetTransform.BeginAnimation(TranslateTransform.YProperty, null);
            _targetTransform.Y = y;
        }

        private void BeginAnimationXOffset(double x)
        {
            // Clamps before comparing: with MinXOffset 0 and MaxXOffset 200, a request for 250
            // animates to 200 and a request for -10 animates to 0. If XOffset already equals the
            // clamped value, no animation starts and the flag stays clear.
            x = Math.Max(MinXOffset, Math.Min(x, MaxXOffset));
            if (XOffset == x)
            {
                return;
            }

            // Set before BeginAnimation so that the ticks' XOffset updates are neither clamped nor
            // written back into the transform.
            _isXOffsetBeingAnimated = true;
            TargetXOffset = x;
            _xAnimation.KeyFrames[0].Value = x;
            _targetTransform.BeginAnimation(TranslateTransform.XProperty, _xAnimation);
        }

        private void BeginAnimationYOffset(double y)
        {
            y = Math.Max(MinYOffset, Math.Min(y, MaxYOffset));
            if (YOffset == y)
            {
                return;
            }

            _isYOffsetBeingAnimated = true;
            TargetYOffset = y;
            _yAnimation.KeyFrames[0].Value = y;
            _targetTransform.BeginAnimation(TranslateTransform.YProperty, _yAnimation);
        }

        private void AttachEventHandlersToElementForDragging()
        {
            // Does nothing when there is no handle or when IsAttached is false; the element then
            // moves only through MoveTo and the offset properties.
            if (ElementForDragging is null || !IsAttached)
            {
                return;
            }

            ElementForDragging.MouseLeftButtonDown += ElementForDragging_MouseLeftButtonDown;
            ElementForDragging.MouseLeftButtonUp += ElementForDragging_MouseLeftButtonUp;
            ElementForDragging.MouseEnter += ElementForDragging_MouseEnter;
        }

        private void DetachEventHandlersToElementForDragging()
        {
            if (ElementForDragging is null)
            {
                return;
            }

            ElementForDragging.MouseLeftButtonDown -= ElementForDragging_MouseLeftButtonDown;
            ElementForDragging.MouseLeftButtonUp -= ElementForDragging_MouseLeftButtonUp;
        }

        private static void HandleXOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (RepositionBehavior)d;
            behavior.SetXOffset((double)e.NewValue);
            // Raised after the transform has been updated, for each distinct XOffset value,
            // including animation ticks.
            behavior.PositionChanged?.Invoke(behavior, EventArgs.Empty);
        }

        private static object CoerceXOffset(DependencyObject d, object value)
        {
            var behavior = (RepositionBehavior)d;
            double xOffset = (double)value;

            // Values coming from a running animation are passed through unchanged; the destination
            // was already clamped in BeginAnimationXOffset.
            if (behavior._isXOffsetBeingAnimated)
            {
                return xOffset;
            }

            if (xOffset < behavior.MinXOffset)
            {
                xOffset = behavior.MinXOffset;
            }
            else if (xOffset > behavior.MaxXOffset)
            {
                xOffset = behavior.MaxXOffset;
            }

            return xOffset;
        }

        private static void HandleYOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (RepositionBehavior)d;
            behavior.SetYOffset((double)e.NewValue);
            behavior.PositionChanged?.Invoke(behavior, EventArgs.Empty);
        }

        private static object CoerceYOffset(DependencyObject d, object value)
        {
            var behavior = (RepositionBehavior)d;
            double yOffset = (double)value;

            if (behavior._isYOffsetBeingAnimated)
            {
                return yOffset;
            }

            if (yOffset < behavior.MinYOffset)
            {
                yOffset = behavior.MinYOffset;
            }
            else if (yOffset > behavior.MaxYOffset)
            {
                yOffset = behavior.MaxYOffset;
            }

            return yOffset;
        }

        private static void HandleElementForDraggingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (RepositionBehavior)d;

            // Removes all three handlers from the element being replaced, then subscribes the new
            // handle through the usual attach path, which also checks IsAttached.
            if (e.OldValue is FrameworkElement oldElement)
            {
                oldElement.MouseLeftButtonDown -= behavior.ElementForDragging_MouseLeftButtonDown;
                oldElement.MouseLeftButtonUp -= behavior.ElementForDragging_MouseLeftButtonUp;
                oldElement.MouseEnter -= behavior.ElementForDragging_MouseEnter;
            }

            behavior.DetachEventHandlersToElementForDragging();
            behavior.AttachEventHandlersToElementForDragging();
        }

        private static void HandleAnimationKeyTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (RepositionBehavior)d;
            behavior._keyFrame.KeyTime = (KeyTime)e.NewValue;
        }

        private void ElementForDragging_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ChangeCursor)
            {
                // Cursors here is the resource-key class from UI.Styles; FindResource throws if
                // the key cannot be found from the handle.
                ElementForDragging.Cursor = (System.Windows.Input.Cursor)ElementForDragging.FindResource(Cursors.GrabCursor);
            }

            // With a DetachOffset of 0 or less, the element follows from the first move; otherwise
            // AssociatedObject_MouseMove decides when it starts following.
            _isDetached = DetachOffset <= 0;
            IsDragging = true;

            _clickPosition = e.GetPosition(AssociatedObject);
            // Capture keeps mouse input routed to the handle even when the pointer leaves it
            // during the drag.
            ElementForDragging.CaptureMouse();
        }

        private void ElementForDragging_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ChangeCursor)
            {
                ElementForDragging.Cursor = (System.Windows.Input.Cursor)ElementForDragging.FindResource(Cursors.DragCursor);
            }

            IsDragging = false;

            ElementForDragging.ReleaseMouseCapture();
        }

        private void ElementForDragging_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ChangeCursor)
                ElementForDragging.Cursor = (System.Windows.Input.Cursor)ElementForDragging.FindResource(Cursors.DragCursor);
        }

        private void AssociatedObject_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (IsDragging && !_isDetached)
            {
                // Compares the distance from the press point with DetachOffset: with DetachOffset
                // 5, a press at (10,10) followed by a move to (13,14) covers a distance of exactly
                // 5 and detaches.
                _isDetached = (e.GetPosition(AssociatedObject) - _clickPosition).Length >= DetachOffset;
            }

            if (IsDragging && _isDetached)
            {
                // The offset is the pointer's position in the parent minus the press point inside
                // the element. For example, pressing at (20,5) and moving to (120,40) in the
                // parent gives offsets (100,35), which coercion then clamps. An axis that may not
                // be dragged keeps its current offset.
                var position = e.GetPosition(AssociatedObject.Parent as UIElement);
                double xOffset = AllowDragOnXAxis ? position.X - _clickPosition.X : XOffset;
                double yOffset = AllowDragOnYAxis ? position.Y - _clickPosition.Y : YOffset;

                XOffset = xOffset;
                YOffset = yOffset;
            }
        }

        private void HandleTargetTransformChanged(object sender, EventArgs e)
        {
            XOffset = _targetTransform.X;
            YOffset = _targetTransform.Y;
        }

        private void XAnimation_Completed(object sender, EventArgs e)
        {
            // Clearing the flag restores normal clamping for XOffset and lets later SetXOffset
            // calls remove the held animation.
            _isXOffsetBeingAnimated = false;
        }

        private void YAnimation_Completed(object sender, EventArgs e)
        {
            _isYOffsetBeingAnimated = false;
        }
    }
}
