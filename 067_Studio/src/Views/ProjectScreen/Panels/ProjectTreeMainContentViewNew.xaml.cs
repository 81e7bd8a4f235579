/*
 * Provides the WPF view for the project tree panel, wiring its controls to
 * ProjectTreeMainContentViewModel each time the view is activated. Search text, tree title, tree
 * items and selection flow between the view model and the tree, while buttons, menu items and
 * double-clicks invoke view-model commands. The view model raises interactions that the private
 * handlers answer with file pickers, message boxes or modal manager windows. Two toggle buttons
 * share one settings expander: checking either navigates or edits, unchecks the other and opens
 * the expander, and CloseExpander unchecks both to collapse it.
 */
namespace Studio.Views.ProjectScreen.Panels;

using VALVINOR.Engine.Helper;
using CodeContractor.FeatureManagement;
using Microsoft.Win32;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using RoslynPad.Editor;
using Splat;
using Studio.Helpers;
using Studio.Helpers.Mouse;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using Studio.Views.ProjectScreen.Tools.DependencyManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using UI;
using UI.Controls;
using UI.Windows;

[Feature(Features.proj_detail_1, true)]
public partial class ProjectTreeMainContentViewNew : ReactiveUserControl<ProjectTreeMainContentViewModel>, IComponentConnector
{
    /// <summary>
    /// Every subscription below is registered inside WhenActivated and added to the
    /// CompositeDisposable, so all of them are torn down when the view deactivates and rebuilt on
    /// the next activation.
    /// </summary>
    public ProjectTreeMainContentViewNew()
    {
        // Must run before WhenActivated, because the activation block reads named controls that
        // InitializeComponent creates.
        this.InitializeComponent();
        this.WhenActivated((CompositeDisposable d) =>
        {
            // Empties the router's stack on each activation, so the routed view host inside the
            // expander starts with no page shown.
            if (this.ViewModel!.MasterControlRouter.NavigationStack.Count != 0)
                this.ViewModel!.MasterControlRouter.NavigationStack.Clear();
            this.Bind(ViewModel,
                    vm => vm.FilteredText,
                    v => v.projectSearchTextBox.Text)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.ProjectTree.Name,
                    v => v.projectTreeTitle.Text)
                .DisposeWith(d);
            // Assigned once per activation rather than bound, so if ProjectTree is replaced on the
            // view model, the tree keeps showing the old Children collection until the next
            // activation.
            this.projectTreeView.ItemsSource = ViewModel.ProjectTree.Children;
            // Selection flows only from the tree to the view model; setting SelectedItem on the
            // view model does not select a tree node.
            this.WhenAnyValue(
                    v => v.projectTreeView.SelectedItem)
                .BindTo(
                    this.ViewModel,
                    vm => vm.SelectedItem)
                .DisposeWith(d);
            // Right-clicking a node selects and focuses it so the context-menu commands act on
            // that node; right-clicking empty space clears the current selection instead.
            this.projectTreeView
                .Events()
                .PreviewMouseRightButtonDown.Subscribe(args =>
                {
                    var source = args.OriginalSource as DependencyObject;
                    var item = source?.FindVisualAncestor<TreeViewItem>();

                    if (item != null)
                    {
                        item.IsSelected = true;
                        item.Focus();
                    }
                    else
                    {
                        var selectedItem = projectTreeView.SelectedItem;
                        // SelectedItem is normally the data object rather than its container, so
                        // the matching TreeViewItem is found by searching visual children for one
                        // whose DataContext is that object; a null selection skips the search.
                        var selectedContainer = selectedItem as TreeViewItem ?? (selectedItem == null
                            ? null
                            : projectTreeView.FindVisualChild<TreeViewItem>(t => t.DataContext == selectedItem));
                        if (selectedContainer is not null)
                            selectedContainer.IsSelected = false;
                    }

                    // Marking the preview event handled keeps the tree's own right-button handling
                    // from running, so selection is decided only by this handler.
                    args.Handled = true;
                }).DisposeWith(d);
            this.BindCommand(
                    ViewModel,
                    vm => vm.AddFiles,
                    v => v.AddFilesButton)
                .DisposeWith(d);
            this.BindCommand(
                    ViewModel,
                    vm => vm.ShowDependencyManagerWindow,
                    v => v.ShowDependencyManagerMenuItem)
                .DisposeWith(d);
            this.BindCommand(
                    ViewModel,
                    vm => vm.ShowNugetManagerWindow,
                    v => v.ShowNugetManagerMenuItem)
                .DisposeWith(d);
            // AddFiles is bound twice, to the toolbar button and to the menu item, so both share
            // one command and its enabled state.
            this.BindCommand(
                    ViewModel,
                    vm => vm.AddFiles,
                    v => v.AddFilesItem)
                .DisposeWith(d);
            // The menu item only checks the toggle button; the Checked subscriptions further down
            // then run the navigation and uncheck the other toggle. Clicking while the toggle is
            // already checked raises no new Checked event.
            this.UploadProjectToMasterItem.Events().Click.Select(_ => true)
                .BindTo(
                    this,
                    v => v.UploadProjectToMasterButton.IsChecked)
                .DisposeWith(d);
            this.EditProjectPropertiesItem.Events().Click.Select(_ => true)
                .BindTo(
                    this,
                    v => v.EditProjectPropertiesButton.IsChecked)
                .DisposeWith(d);
            this.BindCommand(
                ViewModel,
                vm => vm.OpenFile,
                v => v.OpenFileMenuItem
            ).DisposeWith(d);
            this.BindCommand(
                ViewModel,
                vm => vm.RemoveFile,
                v => v.RemoveFileMenuItem
            ).DisposeWith(d);
            this.BindCommand(
                ViewModel,
                vm => vm.SetAsMain,
                v => v.SetMainFileMenuItem
            ).DisposeWith(d);
            this.BindCommand(
                ViewModel,
                vm => vm.RenameFile,
                v => v.RenameFileMenuItem
            ).DisposeWith(d);
            // A double-click anywhere on the tree runs OpenFile with no parameter; InvokeCommand
            // skips execution while the command cannot execute.
            this.projectTreeView.Events().MouseDoubleClick.Select(_ => Unit.Default)
                .InvokeCommand(ViewModel, vm => vm.OpenFile)
                .DisposeWith(d);
            // Each handler below calls SetOutput, which the interaction needs in order to complete
            // with a result.
            this.BindInteraction(ViewModel, vm => vm.ShowOpenFileDialog, ShowOpenFileDialogHandler).DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.FileNotInCurrentDirectoryError, FileNotInCurrentDirectoryErrorHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowDependencyManager, ShowDependencyManagerHandler).DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowNugetManager, ShowNugetManagerHandler).DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowRestorePackageDialog, ShowRestorePackageHandler).DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowChangeFileInDependenciesDialog, ShowChangeFileInDependenciesDialogHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.CloseUploadProjectExpanderInteraction, CloseExpanderHandler)
                .DisposeWith(d);
            // The boolean is converted to Visibility, so the warning icon appears on the button
            // and the menu item together.
            this.OneWayBind(ViewModel,
                    vm => vm.ShowExlamenationIcon,
                    v => v.DependencyExclamenationIcon.Visibility)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.ShowExlamenationIcon,
                    v => v.ShowDependencyManagerMenuItemExclamationIcon.Visibility)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.MasterControlRouter,
                    v => v.MasterControlRoutedViewHost.Router)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.CanUploadToMaster,
                    v => v.UploadProjectToMasterButton.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.CanUploadToMaster,
                    v => v.UploadProjectToMasterItem.IsEnabled)
                .DisposeWith(d);
            // True only when the connection status is Connected and the project has a
            // MasterUploadId; for example, a connected project whose id is null counts as not
            // uploaded.
            var isUploaded = this.WhenAnyValue(
                x => x.ViewModel.MasterConnection.Status,
                x => x.ViewModel.ProjectTree.MasterUploadId,
                (status, id) => status == VALVINOR.Master.Enum.ConnectionStatus.Connected && id is not null);
            isUploaded
                .Select(x => x)
                .BindTo(
                    this,
                    v => v.ProjectUploadedToMasterEllipse.Visibility)
                .DisposeWith(d);
            // The negated stream drives the second ellipse, so exactly one of the two indicators
            // is visible at a time.
            isUploaded
                .Select(x => !x)
                .BindTo(
                    this,
                    v => v.ProjectNotUploadedToMasterEllipse.Visibility)
                .DisposeWith(d);
            // The expander stays open while either toggle is checked; a null IsChecked counts as
            // unchecked.
            this.WhenAnyValue(
                    v => v.UploadProjectToMasterButton.IsChecked,
                    v => v.EditProjectPropertiesButton.IsChecked,
                    (isUpload, isEdit) => (isUpload != null && isUpload == true) || (isEdit != null && isEdit == true))
                .BindTo(
                    this,
                    v => v.SettingsExpander.IsExpanded)
                .DisposeWith(d);

            // Checking the upload toggle navigates the router and, through the next subscription,
            // unchecks the edit toggle; because the upload toggle stays checked, the expander
            // remains open.
            this.UploadProjectToMasterButton.Events().Checked.Select(_ => Unit.Default)
                .InvokeCommand(this.ViewModel!.NavigateToUploadProjectToMasterCommand)
                .DisposeWith(d);
            this.UploadProjectToMasterButton.Events().Checked.Select(_ => false)
                .BindTo(
                    this,
                    v => v.EditProjectPropertiesButton.IsChecked)
                .DisposeWith(d);

            // Mirrors the upload toggle: checking edit runs EditProjectProperties and unchecks
            // upload, keeping at most one toggle checked.
            this.EditProjectPropertiesButton.Events().Checked.Select(_ => Unit.Default)
                .InvokeCommand(this.ViewModel!.EditProjectProperties)
                .DisposeWith(d);
            this.EditProjectPropertiesButton.Events().Checked.Select(_ => false)
                .BindTo(
                    this,
                    v => v.UploadProjectToMasterButton.IsChecked)
                .DisposeWith(d);
            // A left click opens the button's context menu, which by default would only open on a
            // right click.
            this.NugetButton.Events().Click.Select(_ => true)
                .BindTo(
                    this,
                    v => v.NugetButton.ContextMenu.IsOpen)
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Runs the modal file dialog synchronously and returns an already-completed observable,
    /// because the output is set before returning.
    /// </summary>
    private IObservable<Unit> ShowOpenFileDialogHandler(
        IInteractionContext<Unit, IEnumerable<string>> interaction)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog();
        dialog.Multiselect = true;
        dialog.CheckFileExists = true;
        // The dialog starts in the project's Catalog directory.
        dialog.InitialDirectory = ViewModel!.Catalog;
        var ofd = dialog;
        var result = ofd.ShowDialog();
        // Drops files with the Pixproj extension, compared with the platform's path comparison;
        // for example, choosing a.cs and b.pixproj yields only a.cs. A cancelled or closed dialog
        // yields null.
        var fileNames = result is true
            ? Array.FindAll(ofd.FileNames, path => !string.Equals(Path.GetExtension(path), FileExtensions.Pixproj, PlatformHelper.PathComparison))
            : null;
        interaction.SetOutput(fileNames);
        return Observable.Return(Unit.Default);
    }

    private IObservable<Unit> FileNotInCurrentDirectoryErrorHandler(
        IInteractionContext<Unit, Unit> interaction)
    {
        // Scheduled on the main-thread scheduler, so the message box is shown on the UI thread
        // even when the interaction is raised from another thread.
        return Observable.Start(() =>
        {
            UI.Windows.MessageBoxes.ShowError(this.GetWindow(),
                Messages.MessageBox_ProjectTree_FilesNotInDirectory_Message,
                Messages.MessageBox_ProjectTree_FilesNotInDirectory_Title);
            interaction.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    private IObservable<Unit> ShowDependencyManagerHandler(
        IInteractionContext<ProjectTreeViewModel, Unit> context)
    {
        return Observable.Start(() =>
        {
            // Resolves a view-model instance from the Splat locator, gives it the project of the
            // tree the interaction passes in, and blocks on the modal window before completing the
            // interaction.
            var viewModel = Locator.Current.GetService<DependencyManagerViewModel>();
            viewModel.SetRobotizationProject(context.Input.Project);
            var modalWindow = new DependencyManagerView { ViewModel = viewModel, };
            modalWindow.ShowDialog();
            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    private IObservable<Unit> ShowNugetManagerHandler(
        IInteractionContext<ProjectTreeViewModel, Unit> context)
    {
        return Observable.Start(() =>
        {
            // Same pattern as the dependency manager, using the NuGet manager view model and
            // window.
            var viewModel = Locator.Current.GetService<NugetManagerViewModel>();
            viewModel.SetRobotizationProject(context.Input.Project);
            var modalWindow = new NugetManagerView { ViewModel = viewModel, };
            modalWindow.ShowDialog();
            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    private IObservable<Unit> ShowRestorePackageHandler(
        IInteractionContext<ProjectTreeViewModel, Unit> context)
    {
        return Observable.Start(() =>
        {
            // Same pattern again, for the package-restore view model and window.
            var viewModel = Locator.Current.GetService<RestorePackageViewModel>();
            viewModel.SetRobotizationProject(context.Input.Project);
            var modalWindow = new RestorePackageView { ViewModel = viewModel, };
            modalWindow.ShowDialog();
            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    private IObservable<Unit> ShowChangeFileInDependenciesDialogHandler(
        IInteractionContext<Unit, bool> interaction)
    {
        var shouldProceed = MessageBoxes.Show(this.GetWindow(),
            Messages.MessageBox_ProjectTree_ChangeFileInDependencies_Message, string.Empty,
            MessageBoxButton.YesNo);
        // Only Yes returns true; No, or closing the box, returns false.
        interaction.SetOutput(shouldProceed == MessageBoxResult.Yes);
        return Observable.Return(Unit.Default);
    }

    /// <summary>
    /// Lets the view model collapse the settings panel, for example after an action started from
    /// the expander finishes.
    /// </summary>
    private IObservable<Unit> CloseExpanderHandler(
        IInteractionContext<Unit, Unit> interaction)
    {
        CloseExpander();
        interaction.SetOutput(Unit.Default);
        return Observable.Return(Unit.Default);
    }

    private void ExpanderCloseButton_Click(object sender, RoutedEventArgs e)
    {
        CloseExpander();
        // Marks the click handled so it does not bubble on to parent elements.
        e.Handled = true;
    }

    /// <summary>
    /// Unchecking both toggles collapses the expander through the WhenAnyValue binding. No command
    /// runs, because only the Checked events are subscribed.
    /// </summary>
    private void CloseExpander()
    {
        UploadProjectToMasterButton.IsChecked = false;
        EditProjectPropertiesButton.IsChecked = false;
    }
}
