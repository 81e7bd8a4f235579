/*
 * Lays out toolbar buttons and separators in a row without using the arranged position. Every
 * child is arranged at the origin, and its horizontal place comes from its RepositionBehavior's
 * MoveTo, with opacity faded in or out. In expanded mode, all visible children go left to right.
 * In collapsed mode, only pinned buttons go left to right, each group led by at most one
 * separator. Unpinned items are pushed under the pinned ones at z-index 0 and faded to zero.
 * Measuring always reports the expanded size, and ScriptToolbar calls MeasureCollapsed itself.
 * Each reposition raises ItemsRepositioned so the toolbar can move the parts after this panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;

namespace UI.Controls
{
    public sealed class ScriptToolbarButtonsPresenter : Panel
    {
        public static readonly DependencyProperty SeparatorBackgroundProperty =
            DependencyProperty.Register(nameof(SeparatorBackground), typeof(Brush), typeof(ScriptToolbarButtonsPresenter), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// A single animation instance is reused for every element. AnimateOpacity resets its
        /// Duration and To before each start.
        /// </summary>
        private readonly DoubleAnimation _opacityAnimation = new()
        {
            Duration = TimeSpan.FromMilliseconds(ScriptToolbar.AnimationDurationMillis)
        };

        /// <summary>
        /// Kept in step with the visual children by OnVisualChildrenChanged. Used only to push
        /// IsParentExpanded to the buttons.
        /// </summary>
        private readonly List<ScriptToolbarButton> _buttons = new();
        /// <summary>
        /// Cleared only at the end of a collapsed reposition. Until then, separators get their real
        /// background immediately.
        /// </summary>
        private bool _isInitialReposition = true;
        private bool _isExpanded;

        public Brush? SeparatorBackground
        {
            get => (Brush?)GetValue(SeparatorBackgroundProperty);
            set => SetValue(SeparatorBackgroundProperty, value);
        }

        internal event EventHandler<bool>? ItemsRepositioned;

        /// <summary>
        /// The setter only updates the buttons' IsParentExpanded. Nothing is moved until the caller
        /// runs RepositionItems, as ScriptToolbar's click handler does.
        /// </summary>
        internal bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                _buttons.ForEach(b => b.IsParentExpanded = value);
            }
        }

        /// <summary>
        /// Always the expanded size, so the panel and the toolbar measure at full width even while
        /// collapsed.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            return MeasureExpanded(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Every arrange pass places children again without animation and raises
            // ItemsRepositioned. The final size is returned unchanged.
            RepositionItems(false);
            return finalSize;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            if (visualAdded is ScriptToolbarButton buttonAdded)
            {
                _buttons.Add(buttonAdded);
                // Each added button's pin changes trigger a collapsed re-layout through
                // HandleButtonPinnedStateChanged.
                buttonAdded.PinnedStateChanged += HandleButtonPinnedStateChanged;
            }

            if (visualRemoved is ScriptToolbarButton buttonRemoved)
            {
                _buttons.Remove(buttonRemoved);
            }

            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        internal void RepositionItems(bool isAnimated)
        {
            if (IsExpanded)
            {
                RepositionItemsExpanded(isAnimated);
            }
            else
            {
                RepositionItemsCollapsed(isAnimated);
            }

            // Raised after placement with the same isAnimated flag, so ScriptToolbar moves its
            // following parts with or without animation to match.
            ItemsRepositioned?.Invoke(this, isAnimated);
        }

        /// <summary>
        /// A separator pushes xOffset up to its MinXOffset. For example, with buttons of 40 and 40,
        /// a separator with MinXOffset 100 and width 8, then a button of 40, the positions are 0,
        /// 40, 100 and 108. A skipped second separator keeps its previous position and opacity.
        /// Children that are neither buttons nor separators are arranged and faded in, and they
        /// take up width but aren't moved.
        /// </summary>
        private void RepositionItemsExpanded(bool isAnimated)
        {
            var xOffset = 0.0;
            UIElement? lastElement = null;

            foreach (UIElement element in Children)
            {
                if (!element.IsVisible)
                {
                    continue;
                }

                RepositionBehavior? repositionBehavior = null;

                if (element is ScriptToolbarButton button)
                {
                    repositionBehavior = button.RepositionBehavior;
                }
                else if (element is ScriptToolbarSeparator separator)
                {
                    if (lastElement is ScriptToolbarSeparator)
                    {
                        // Don't show subsequent separators next to eachother
                        continue;
                    }

                    if (xOffset < separator.MinXOffset)
                    {
                        xOffset = separator.MinXOffset;
                    }

                    UpdateSeparatorBackground(separator, xOffset);
                    repositionBehavior = separator.RepositionBehavior;
                }

                // Arranging at the origin keeps every child's layout slot at 0. The offset given
                // to MoveTo is then the child's full horizontal position.
                element.Arrange(new Rect(new Point(0, 0), element.DesiredSize));
                repositionBehavior?.MoveTo(xOffset, 0, isAnimated);

                AnimateOpacity(element, 1, isAnimated);
                xOffset += element.DesiredSize.Width;
                lastElement = element;
            }
        }

        /// <summary>
        /// This first pass places only pinned buttons. A separator is only remembered, and
        /// MoveVisibleSeparatorInCollapsedState places it when the first pinned button after it
        /// appears, so a group without pinned buttons shows no separator. For example, take pinned
        /// A (40), a separator (width 8, MinXOffset 0), unpinned B, then pinned C (40). A goes to
        /// 0, the separator to 40, and C to 48, ending at xOffset 88.
        /// </summary>
        private void RepositionItemsCollapsed(bool isAnimated)
        {
            var xOffset = 0.0;
            ScriptToolbarSeparator? separatorInFront = null;
            var movedSeparatorInFront = false;
            UIElement? lastElement = null;

            // Reposition visible pinned buttons starting from the left
            for (var i = 0; i < Children.Count; i++)
            {
                var element = Children[i];

                if (!element.IsVisible)
                {
                    continue;
                }

                switch (element)
                {
                    case ScriptToolbarButton { IsPinned: true } button:
                    {
                        if (!movedSeparatorInFront && separatorInFront is not null)
                        {
                            MoveVisibleSeparatorInCollapsedState(separatorInFront, ref xOffset, isAnimated);
                            movedSeparatorInFront = true;
                        }

                        SetZIndex(button, 1);
                        button.Arrange(new Rect(new Point(0, 0), button.DesiredSize));
                        button.RepositionBehavior.MoveTo(xOffset, 0, isAnimated);

                        AnimateOpacity(button, 1, isAnimated);
                        xOffset += button.DesiredSize.Width;
                        break;
                    }
                    // The continue skips the lastElement update. As a result, two separators with
                    // only unpinned buttons between them count as adjacent, and the later one is
                    // skipped.
                    case ScriptToolbarButton:
                        continue;
                    case ScriptToolbarSeparator separator:
                    {
                        // Every separator is reset here first. Only one placed in front of a
                        // pinned button gets the flag back, which the right-to-left pass and
                        // FindFirstPinnedItemToLeftOfIndex rely on.
                        separator.IsVisibleInCollapsedState = false;

                        if (lastElement is ScriptToolbarSeparator)
                        {
                            // Don't position as visible separator if next to previous separator
                            continue;
                        }

                        movedSeparatorInFront = false;
                        separatorInFront = separator;
                        break;
                    }
                }

                lastElement = element;
            }

            // Reposition unpinned visible buttons starting from the right
            var moveXOffsetToNextPinnedItemFromLeftSide = false;

            for (var i = Children.Count - 1; i >= 0; i--)
            {
                var element = Children[i];

                if (!element.IsVisible)
                {
                    continue;
                }

                if (element is ScriptToolbarButton { IsPinned: true })
                {
                    moveXOffsetToNextPinnedItemFromLeftSide = true;
                    continue;
                }

                if (element is ScriptToolbarSeparator { IsVisibleInCollapsedState: true })
                {
                    moveXOffsetToNextPinnedItemFromLeftSide = true;
                    continue;
                }

                // Hide unpinned button behind pinned buttons
                MoveUnpinnedItemInCollapsedState(element, i, isAnimated: isAnimated, moveXOffsetToNextPinnedItemFromLeftSide, ref xOffset);
                moveXOffsetToNextPinnedItemFromLeftSide = false;
            }

            // From here on, UpdateSeparatorBackground may hide separators that are about to move.
            _isInitialReposition = false;
        }

        /// <summary>
        /// Mirrors the widths of RepositionItemsExpanded, and with the example above returns 148.
        /// Every child is measured, hidden ones included, before the visibility check. Height is
        /// the tallest visible child.
        /// </summary>
        internal Size MeasureExpanded(Size availableSize)
        {
            var desiredSize = new Size();
            UIElement? lastElement = null;

            foreach (UIElement element in Children)
            {
                element.Measure(availableSize);

                if (!element.IsVisible)
                {
                    continue;
                }

                if (desiredSize.Height < element.DesiredSize.Height)
                {
                    desiredSize.Height = element.DesiredSize.Height;
                }

                if (element is ScriptToolbarSeparator separator)
                {
                    if (lastElement is ScriptToolbarSeparator)
                    {
                        // Don't show subsequent separators next to eachother
                        continue;
                    }

                    if (desiredSize.Width < separator.MinXOffset)
                    {
                        desiredSize.Width = separator.MinXOffset;
                    }
                }

                desiredSize.Width += element.DesiredSize.Width;
                lastElement = element;
            }

            return desiredSize;
        }

        /// <summary>
        /// Mirrors the first pass of RepositionItemsCollapsed. It counts pinned buttons, plus one
        /// separator before the first pinned button of each group. Only Width is computed, and
        /// Height stays 0. ScriptToolbar.RepositionItems reads only the width.
        /// </summary>
        internal Size MeasureCollapsed(Size availableSize)
        {
            var desiredSize = new Size();

            ScriptToolbarSeparator? visibleSeparator = null;
            var isVisibleSeparatorPositioned = false;
            UIElement? lastElement = null;

            for (var i = 0; i < Children.Count; i++)
            {
                var element = Children[i];

                element.Measure(availableSize);

                if (!element.IsVisible)
                {
                    continue;
                }

                switch (element)
                {
                    case ScriptToolbarButton { IsPinned: true } button:
                    {
                        if (!isVisibleSeparatorPositioned && visibleSeparator is not null)
                        {
                            if (desiredSize.Width < visibleSeparator.MinXOffset)
                            {
                                desiredSize.Width = visibleSeparator.MinXOffset;
                            }

                            desiredSize.Width += visibleSeparator.DesiredSize.Width;
                            isVisibleSeparatorPositioned = true;
                        }

                        desiredSize.Width += button.DesiredSize.Width;
                        break;
                    }
                    case ScriptToolbarButton:
                        continue;
                    case ScriptToolbarSeparator separator:
                    {
                        if (lastElement is ScriptToolbarSeparator)
                        {
                            continue;
                        }

                        isVisibleSeparatorPositioned = false;
                        visibleSeparator = separator;
                        break;
                    }
                }

                lastElement = element;
            }

            return desiredSize;
        }

        /// <summary>
        /// The separator is lifted to the pinned z-level so unpinned items sliding under it stay
        /// hidden. Setting IsVisibleInCollapsedState marks it as a stop for the right-to-left pass.
        /// </summary>
        private void MoveVisibleSeparatorInCollapsedState(ScriptToolbarSeparator separator, ref double xOffset, bool isAnimated)
        {
            SetZIndex(separator, 1);

            if (xOffset < separator.MinXOffset)
            {
                xOffset = separator.MinXOffset;
            }

            UpdateSeparatorBackground(separator, xOffset);
            separator.Arrange(new Rect(new Point(0, 0), separator.DesiredSize));
            separator.RepositionBehavior.MoveTo(xOffset, 0, isAnimated);

            AnimateOpacity(separator, 1, isAnimated);
            xOffset += separator.DesiredSize.Width;

            separator.IsVisibleInCollapsedState = true;
        }

        private void UpdateSeparatorBackground(ScriptToolbarSeparator separator, double xOffset)
        {
            // No animation on initial load and no animation when changing target XOffset
            separator.Background = _isInitialReposition || separator.RepositionBehavior.TargetXOffset == xOffset
                ? SeparatorBackground
                : Brushes.Transparent;
        }

        /// <summary>
        /// For example, take pinned A (40) at 0, unpinned B (30), and pinned C (40), with xOffset
        /// 80 after the first pass. C sets the flag. B first drops xOffset to 50, and then A's
        /// target 0 + 40 - 30 gives 10. B therefore ends at A's right edge, underneath A at z-index
        /// 0 with opacity 0.
        /// </summary>
        private void MoveUnpinnedItemInCollapsedState(UIElement item, int itemIndex, bool isAnimated, bool moveXOffsetToNextPinnedItemFromLeftSide, ref double xOffset)
        {
            var repositionBehavior = GetItemRepositionBehavior(item);

            if (repositionBehavior == null)
            {
                // Items without a RepositionBehavior are left where they are and don't consume
                // width from xOffset.
                return;
            }

            // The width is taken off before placing, because the offset is the item's left edge
            // and items are stacked leftwards.
            xOffset -= item.DesiredSize.Width;
            SetZIndex(item, 0);
            item.Arrange(new Rect(new Point(0, 0), item.DesiredSize));

            if (moveXOffsetToNextPinnedItemFromLeftSide)
            {
                // Current xOffset is at 'next to' the position of the farthest right unpinned item that is visible (which is the current unpinned item if there are no pinned items visible)
                // newXOffset is at the position of the first visible pinned item to the left of the current unpinned item, if any
                var firstPinnedItemToLeft = FindFirstPinnedItemToLeftOfIndex(itemIndex);

                if (firstPinnedItemToLeft == null)
                {
                    // No visible pinned item, so move offset to the left edge
                    xOffset = 0;
                }
                else
                {
                    var newRepositionBehavior = GetItemRepositionBehavior(firstPinnedItemToLeft);

                    if (newRepositionBehavior != null)
                    {
                        // Set xOffset at the right edge of the first pinned item
                        xOffset = newRepositionBehavior.TargetXOffset + firstPinnedItemToLeft.DesiredSize.Width;
                        // Move back by currently processed item size because position offset of currently processed item is its left edge
                        xOffset -= item.DesiredSize.Width;
                    }
                }
            }

            repositionBehavior.MoveTo(xOffset, 0, isAnimated);
            AnimateOpacity(item, 0, isAnimated);
        }

        /// <summary>
        /// Returns the first attached RepositionBehavior, or null for elements that have none.
        /// </summary>
        private RepositionBehavior? GetItemRepositionBehavior(UIElement item)
        {
            return Interaction.GetBehaviors(item).OfType<RepositionBehavior>().FirstOrDefault();
        }

        /// <summary>
        /// The search includes startIndex itself. A pinned button must also be visible to count,
        /// while a separator counts whenever IsVisibleInCollapsedState is set.
        /// </summary>
        private UIElement? FindFirstPinnedItemToLeftOfIndex(int startIndex)
        {
            for (var i = startIndex; i >= 0; i--)
            {
                var item = Children[i];

                if (item is ScriptToolbarButton { IsPinned: true } button && button.IsVisible)
                {
                    return button;
                }

                if (item is ScriptToolbarSeparator { IsVisibleInCollapsedState: true } separator)
                {
                    return separator;
                }
            }

            return null;
        }

        private void AnimateOpacity(UIElement element, double to, bool isAnimated)
        {
            // Compares against the current Opacity, which mid-animation is the animated value, so
            // an unfinished fade is still restarted toward the target.
            if (element.Opacity == to)
            {
                return;
            }

            // A zero duration makes the change immediate while still going through the animation.
            // As a result, a later animation on the same element replaces it the same way.
            _opacityAnimation.Duration = isAnimated ? TimeSpan.FromMilliseconds(ScriptToolbar.AnimationDurationMillis) : TimeSpan.Zero;
            _opacityAnimation.To = to;
            element.BeginAnimation(OpacityProperty, _opacityAnimation);
        }

        /// <summary>
        /// Pinning only changes the collapsed layout, so nothing happens while expanded. A newly
        /// pinned button snaps into place, and an unpinned one slides away animated.
        /// </summary>
        private void HandleButtonPinnedStateChanged(object? sender, bool isPinned)
        {
            if (IsExpanded)
            {
                return;
            }

            if (isPinned)
            {
                RepositionItems(false);
            }
            else
            {
                RepositionItems(true);
            }
        }
    }
}
