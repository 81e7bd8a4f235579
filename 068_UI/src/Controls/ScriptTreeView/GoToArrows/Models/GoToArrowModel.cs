/*
 * Exposes a GoToDependencyViewModel's source and target indexes as dependency properties, next to
 * the tree items, ids and numeric fields kept for one arrow. The constructor mirrors the view
 * model's SourceGlobalIndex and TargetGlobalIndex into the matching dependency properties,
 * delivered on the main thread. The tree items, ids and numeric fields are plain settable values.
 * Only the four dependency properties raise change notifications.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

using ReactiveUI;

using UI.ViewModels.GoTo;

namespace UI.Controls.ScriptTreeView.GoToArrows.Models
{
    public sealed class GoToArrowModel : DependencyObject
    {
        public static readonly DependencyProperty SourceTreeItemProperty =
          DependencyProperty.Register(
            nameof(SourceTreeItem),
            typeof(ScriptTreeViewItem),
            typeof(GoToArrowModel),
            new FrameworkPropertyMetadata(default));

        public static readonly DependencyProperty TargetTreeItemProperty =
          DependencyProperty.Register(
            nameof(TargetTreeItem),
            typeof(ScriptTreeViewItem),
            typeof(GoToArrowModel),
            new FrameworkPropertyMetadata(default));

        public static readonly DependencyProperty SourceGlobalIndexProperty =
          DependencyProperty.Register(
            nameof(SourceGlobalIndex),
            typeof(int),
            typeof(GoToArrowModel),
            new FrameworkPropertyMetadata(0));

        public static readonly DependencyProperty TargetGlobalIndexProperty =
          DependencyProperty.Register(
            nameof(TargetGlobalIndex),
            typeof(int?),
            typeof(GoToArrowModel),
            new FrameworkPropertyMetadata(null));

        private readonly GoToDependencyViewModel _goToDependency;

        public GoToArrowModel(GoToDependencyViewModel goToDependency)
        {
            _goToDependency = goToDependency;

            // ObserveOn moves each update onto RxApp.MainThreadScheduler, because a
            // DependencyObject may only be changed on its dispatcher thread. WhenAnyValue also
            // emits the current value straight away, so both properties start in sync with the
            // view model.
            goToDependency.WhenAnyValue(x => x.SourceGlobalIndex).ObserveOn(RxApp.MainThreadScheduler).BindTo(this, x => x.SourceGlobalIndex);
            goToDependency.WhenAnyValue(x => x.TargetGlobalIndex).ObserveOn(RxApp.MainThreadScheduler).BindTo(this, x => x.TargetGlobalIndex);
        }

        public ScriptTreeViewItem SourceTreeItem
        {
            get => (ScriptTreeViewItem)GetValue(SourceTreeItemProperty);
            set => SetValue(SourceTreeItemProperty, value);
        }

        public ScriptTreeViewItem TargetTreeItem
        {
            get => (ScriptTreeViewItem)GetValue(TargetTreeItemProperty);
            set => SetValue(TargetTreeItemProperty, value);
        }

        public int SourceGlobalIndex
        {
            get => (int)GetValue(SourceGlobalIndexProperty);
            set => SetValue(SourceGlobalIndexProperty, value);
        }

        /// <summary>
        /// Nullable, unlike SourceGlobalIndex, so a dependency without a target index carries null
        /// here.
        /// </summary>
        public int? TargetGlobalIndex
        {
            get => (int?)GetValue(TargetGlobalIndexProperty);
            set => SetValue(TargetGlobalIndexProperty, value);
        }

        public string SourceId { get; set; }

        public string TargetId { get; set; }

        /// <summary>
        /// False both when SourceTreeItem is null, because the lifted comparison null &gt; 0 is
        /// false, and when the item has no child items.
        /// </summary>
        public bool SourceTreeItemIsContainer => SourceTreeItem?.Items.Count > 0;

        public bool TargetTreeItemIsContainer => TargetTreeItem?.Items.Count > 0;

        public int RouteIndex { get; set; } = 0;

        public double X1 { get; set; }

        public double X2 { get; set; }

        public double Y1 { get; set; }

        public double Y2 { get; set; }

        public double SourceMiddleY { get; set; }

        /// <summary>
        /// Depends on the resolved tree item rather than on TargetGlobalIndex, so it stays false
        /// until TargetTreeItem is assigned.
        /// </summary>
        public bool HasTarget => TargetTreeItem != null;

        public GoToDependencyViewModel GoToDependency => _goToDependency;
    }
}
