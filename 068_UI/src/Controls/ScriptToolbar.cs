/*
 * Lays out a script toolbar as three parts placed side by side: a buttons presenter, an
 * expand/collapse button, and an execution panel. OnApplyTemplate finds these template parts and
 * attaches a RepositionBehavior to the expand/collapse button. It then hooks the presenter's size
 * and reposition events and the button's click. Whenever the presenter repositions its items,
 * RepositionItems moves the expand/collapse button to the presenter's current width. It then moves
 * the execution panel just past that button. A click toggles the presenter between expanded and
 * collapsed and animates both the presenter's items and the following parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;

namespace UI.Controls
{
    [TemplatePart(Name = ButtonsPresenterPartName, Type = typeof(ScriptToolbarButtonsPresenter))]
    [TemplatePart(Name = ExpandCollapseButtonPartName, Type = typeof(RaldeVoButton))]
    [TemplatePart(Name = ExecutionPanelPartName, Type = typeof(ScriptToolbarExecutionPanel))]
    [TemplatePart(Name = ExecutionPanelBorderPartName, Type = typeof(ClippingBorder))]
    public sealed class ScriptToolbar : ItemsControl
    {
        /// <summary>
        /// Only the click handler writes this, copying the presenter's state. Setting it from
        /// outside has no callback, so it does not change the presenter.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(ScriptToolbar), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ExecutionPanelProperty =
            DependencyProperty.Register(nameof(ExecutionPanel), typeof(ScriptToolbarExecutionPanel), typeof(ScriptToolbar), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Written on every measure pass with the width MeasureOverride computes, so it tracks the
        /// expanded layout width.
        /// </summary>
        public static readonly DependencyPropertyKey DesiredWidthPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(DesiredWidth), typeof(double), typeof(ScriptToolbar), new FrameworkPropertyMetadata(0.0));

        private const string ButtonsPresenterPartName = "PART_ButtonsPresenter";
        private const string ExpandCollapseButtonPartName = "PART_ExpandCollapseButton";
        private const string ExecutionPanelPartName = "PART_ExecutionPanel";
        private const string ExecutionPanelBorderPartName = "PART_ExecutionPanelBorder";
        /// <summary>
        /// Shared with ScriptToolbarButton and ScriptToolbarButtonsPresenter, so every move and
        /// fade in the toolbar runs for the same length.
        /// </summary>
        internal const double AnimationDurationMillis = 500.0;
        private ScriptToolbarButtonsPresenter? _buttonsPresenter;
        private RaldeVoButton? _expandCollapseButton;
        private ClippingBorder? _executionPanelBorder;
        /// <summary>
        /// Created in OnApplyTemplate only when the expand/collapse part exists. RepositionItems
        /// uses it to slide that button.
        /// </summary>
        private RepositionBehavior? _expandCollapseButtonRepositionBehavior;

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public ScriptToolbarExecutionPanel? ExecutionPanel
        {
            get => (ScriptToolbarExecutionPanel?)GetValue(ExecutionPanelProperty);
            set => SetValue(ExecutionPanelProperty, value);
        }

        public double DesiredWidth
        {
            get => (double)GetValue(DesiredWidthPropertyKey.DependencyProperty);
            private set => SetValue(DesiredWidthPropertyKey, value);
        }

        /// <summary>
        /// The presenter's own measure always uses its expanded layout, so the width here is the
        /// full expanded width. For example, a presenter of 300 plus a button of 24 gives 324. If
        /// either part is missing from the template, the result stays 0 by 0.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var desiredSize = new Size();

            _buttonsPresenter?.Measure(availableSize);
            _expandCollapseButton?.Measure(availableSize);

            if (_buttonsPresenter != null && _expandCollapseButton != null)
            {
                desiredSize.Width = _buttonsPresenter.DesiredSize.Width + _expandCollapseButton.DesiredSize.Width;
                desiredSize.Height = _buttonsPresenter.DesiredSize.Height;
            }

            DesiredWidth = desiredSize.Width;

            return desiredSize;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _buttonsPresenter = (ScriptToolbarButtonsPresenter?)GetTemplateChild(ButtonsPresenterPartName);
            _expandCollapseButton = (RaldeVoButton?)GetTemplateChild(ExpandCollapseButtonPartName);
            // The execution panel goes into the public dependency property rather than a private
            // field, so bindings can see it. RepositionItems dereferences it without a null check.
            ExecutionPanel = (ScriptToolbarExecutionPanel?)GetTemplateChild(ExecutionPanelPartName);
            _executionPanelBorder = (ClippingBorder?)GetTemplateChild(ExecutionPanelBorderPartName);

            if (_buttonsPresenter != null)
            {
                // The size handler removes itself on its first call, so only the first size change
                // triggers a placement here. After that, placement follows the presenter's
                // ItemsRepositioned event.
                _buttonsPresenter.SizeChanged += HandleButtonsPresenterSizeChanged;
                _buttonsPresenter.ItemsRepositioned += HandleButtonsPresenterItemsRepositioned;
            }

            if (_expandCollapseButton != null)
            {
                _expandCollapseButtonRepositionBehavior = new RepositionBehavior
                {
                    MinXOffset = double.NegativeInfinity,
                    AnimationKeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(AnimationDurationMillis))
                };

                // The behavior is added to the button's attached behavior collection, which
                // attaches it to the button. Its TargetTransform is subscribed to only after that.
                Interaction.GetBehaviors(_expandCollapseButton).Add(_expandCollapseButtonRepositionBehavior);
                _expandCollapseButton.Click += HandleExpandCollapseButtonClick;
                // Every change to the button's transform, including each step while it moves,
                // redraws the execution panel border.
                _expandCollapseButtonRepositionBehavior.TargetTransform.Changed += HandleTargetTransformChanged;
            }
        }

        /// <summary>
        /// Places items without animation once the presenter has its first size. The handler
        /// detaches itself so later resizes don't re-run it.
        /// </summary>
        private void HandleButtonsPresenterSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_buttonsPresenter != null)
            {
                _buttonsPresenter.SizeChanged -= HandleButtonsPresenterSizeChanged;
            }

            RepositionItems(false);
        }

        private void HandleButtonsPresenterItemsRepositioned(object? sender, bool isAnimated)
        {
            RepositionItems(isAnimated);
        }

        /// <summary>
        /// The presenter's state is flipped first, and then the toolbar's IsExpanded copies it, so
        /// the two always agree after a click.
        /// </summary>
        private void HandleExpandCollapseButtonClick(object sender, RoutedEventArgs e)
        {
            if (_buttonsPresenter == null)
            {
                return;
            }

            _buttonsPresenter.IsExpanded = !_buttonsPresenter.IsExpanded;
            IsExpanded = _buttonsPresenter.IsExpanded;

            // The presenter raises ItemsRepositioned from this call, which already runs
            // RepositionItems(true) here. The direct call below therefore repeats that placement
            // with the same values.
            _buttonsPresenter.RepositionItems(true);
            RepositionItems(true);
        }

        private void HandleTargetTransformChanged(object? sender, EventArgs e)
        {
            _executionPanelBorder?.InvalidateVisual();
        }

        private void RepositionItems(bool isAnimated)
        {
            if (_buttonsPresenter == null)
            {
                return;
            }

            // Measures the presenter in its current state, using the toolbar's own DesiredSize as
            // the available size. Only the returned width is used.
            var buttonsPresenterDesiredSize = _buttonsPresenter.IsExpanded
                ? _buttonsPresenter.MeasureExpanded(DesiredSize)
                : _buttonsPresenter.MeasureCollapsed(DesiredSize);

            _expandCollapseButtonRepositionBehavior?.MoveTo(buttonsPresenterDesiredSize.Width, 0, isAnimated);
            
            // The execution panel sits after the expand/collapse button. For example, a collapsed
            // presenter 120 wide puts the button at 120. With a 24-wide button, the panel goes to
            // 144. Without the button part, the panel goes to 120.
            var xOffset = buttonsPresenterDesiredSize.Width + (_expandCollapseButton?.ActualWidth ?? 0);
            ExecutionPanel!.RepositionBehavior.MoveTo(xOffset, 0, isAnimated);
        }
    }
}
