/*
 * Connects an activity browser panel to its view model and serves as the drag source for
 * activities. On activation, bindings link the filter text, the three filter checkboxes, the sort
 * and platform selectors, the alphabetical-root option and the hidden tree's height to the view
 * model. Both tree views are fed from one activity tree stream, so they show the same items.
 * Double-clicking an activity in either tree sends it to the view model's add-to-script command,
 * while dragging one builds a copy payload in CanStartDrag.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using ReactiveUI;
using Studio.DragDrop;
using Studio.ViewModels.ProjectScreen.Panels.Activities;
using VALVINOR.Logic;
using Studio.Assistive.RepresentationEngine.Enums;

namespace Studio.Views.ProjectScreen.Panels;

public partial class ActivityPanelView : ReactiveUserControl<ActivityPanelViewModel>, IDragSource
{
    public ActivityPanelView()
    {
        InitializeComponent();

        // Every subscription is registered with d, so it ends when the view deactivates; without
        // DisposeWith the view would keep reacting to a view model it no longer shows.
        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.FilterText, v => v.FilterTextBox.Text).DisposeWith(d);

            // ObserveOnDispatcher puts ItemsSource updates on the UI thread even when ActivityTree
            // changes elsewhere. Each BindTo below subscribes on its own, so both trees get every
            // new ActivityTree value.
            var activityTreeObservable = this.WhenAnyValue(v => v.ViewModel.ActivityTree)
                .ObserveOnDispatcher();

            activityTreeObservable
                .BindTo(this, v => v.UnhiddenActivitiesTreeView.ItemsSource)
                .DisposeWith(d);

            activityTreeObservable
                .BindTo(this, v => v.HiddenActivitiesTreeView.ItemsSource)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.IsFilterByName, v => v.FilterByNameCheckBox.IsChecked).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.IsFilterByTags, v => v.FilterByTagsCheckBox.IsChecked).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.IsFilterByDescription, v => v.FilterByDecriptionCheckBox.IsChecked).DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SelectedSortType, v => v.SortTypeComboBox.SelectedItem).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SortTypes, v => v.SortTypeComboBox.ItemsSource).DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SelectedPlatformFilter, v => v.OsCompatComboBox.SelectedItem).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.PlatformFilters, v => v.OsCompatComboBox.ItemsSource).DisposeWith(d);

            this.Bind(ViewModel, vm => vm.HiddenActivitiesTreeViewHeight, v => v.HiddenActivitiesTreeView.Height).DisposeWith(d);

            this.Bind(ViewModel, vm => vm.SortRootItemsAlphabetically, v => v.SortRootItemsAlphabeticallyCheckBox.IsChecked).DisposeWith(d);

            // The checkbox is enabled only while the selected sort type is Alphabetical; a null
            // selection fails the pattern and disables it.
            this.OneWayBind(
                    ViewModel,
                    vm => vm.SelectedSortType,
                    v => v.SortRootItemsAlphabeticallyCheckBox.IsEnabled,
                    sortType => sortType is { SortType: Assistive.Activities.ActivitySortTypes.Alphabetical })
              .DisposeWith(d);

            // The filter label shows only for a platform other than None. WhereNotNull skips null
            // selections, so clearing to null leaves the last visibility in place.
            this.WhenAnyValue(v => v.ViewModel.SelectedPlatformFilter)
                .ObserveOnDispatcher()
                .WhereNotNull()
                .Select(filter => filter.PlatformFilter is not OSType.None)
                .BindTo(this, v => v.SelectedPlatformFilterStackPanel.Visibility)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.SelectedPlatformFilter, v => v.SelectedPlatformFilterTextBlock.Text).DisposeWith(d);
            // The button next to the shown filter runs the command that clears the platform
            // filter.
            this.OneWayBind(ViewModel, vm => vm.ClearPlatformFilterCommand, v => v.SelectedPlatformFilterButton.Command).DisposeWith(d);

            // Only double-clicks whose original element carries an activity's ActivityTreeItemViewModel pass.
            // Clicks on groups, empty space or chrome are ignored.
            this.UnhiddenActivitiesTreeView
                .Events()
                .MouseDoubleClick
                .Where(args => (args.OriginalSource as FrameworkElement)?.DataContext is ActivityTreeItemViewModel { Activity: not null })
                .Select(x =>
                {
                    // The ! operators rely on the Where above, which has already matched this same
                    // cast and type.
                    return ((x.OriginalSource as FrameworkElement)!.DataContext as ActivityTreeItemViewModel)!;
                })
                .InvokeCommand(this, x => x.ViewModel.ActivityToAddInScript)
                .DisposeWith(d);

            // The hidden tree uses the same filter and command, so a double-click adds an activity
            // the same way in both trees.
            this.HiddenActivitiesTreeView
                .Events()
                .MouseDoubleClick
                .Where(args => (args.OriginalSource as FrameworkElement)?.DataContext is ActivityTreeItemViewModel { Activity: not null })
                .Select(x =>
                {
                    return ((x.OriginalSource as FrameworkElement)!.DataContext as ActivityTreeItemViewModel)!;
                })
                .InvokeCommand(this, x => x.ViewModel.ActivityToAddInScript)
                .DisposeWith(d);
        });
    }
    
    /// <summary>
    /// The payload is built here rather than in StartDrag. Each drag makes a new step from the
    /// activity, as a one-element array. Any other source item (a group too) refuses the drag.
    /// </summary>
    public bool CanStartDrag(IDragInfo dragInfo)
    {
        if (dragInfo.SourceItem is ActivityTreeItemViewModel { Activity: not null } treeItem)
        {
            // Copy leaves the activity in the tree, and the drop target receives a newly created
            // step.
            dragInfo.Effects = DragDropEffects.Copy;
            dragInfo.Data = new StepDragData(new AbstractStep[] { StepFactory.Create(treeItem.Activity) });
            return true;
        }

        return false;
    }

    /// <summary>
    /// Data and Effects are already set in CanStartDrag, so nothing remains to do when the drag
    /// begins.
    /// </summary>
    public void StartDrag(IDragInfo dragInfo)
    {
    }

    public void DragCancelled() { }

    public void Dropped(IDropInfo dropInfo) { }

    /// <summary>
    /// Returning true tells the drag-drop library that any exception raised during the drag counts
    /// as handled.
    /// </summary>
    public bool TryCatchOccurredException(Exception exception) => true;
    /// <summary>
    /// No state is kept for a drag, so nothing needs resetting when it finishes or is cancelled.
    /// </summary>
    public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) { }
}
