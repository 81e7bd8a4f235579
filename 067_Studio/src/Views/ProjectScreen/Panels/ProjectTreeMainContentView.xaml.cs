/*
 * Shows a project's file tree with a search box, wires its toolbar buttons and context menu items
 * to view-model commands, and answers the view model's interactions by opening dialogs. All wiring
 * happens inside WhenActivated, and each subscription is passed to the disposal callback so it
 * ends when the view deactivates. An interaction carries a request from the view model, and its
 * handler sets an output that the view model reads back. Most handlers run their dialog through
 * Observable.Start on RxApp.MainThreadScheduler; the open-file and change-in-dependencies handlers
 * show theirs at once and return an already completed observable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using VALVINOR.Engine.Helper;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Splat;
using Studio.Helpers;
using Studio.LocalizationUI;
using Studio.Views.Master;
using Studio.Views.ProjectScreen.Tools.DependencyManager;
using Studio.ViewModels.Master;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using UI;
using UI.Windows;

namespace Studio.Views.ProjectScreen.Panels;

[Feature(Features.ViewLoadAsyncTimeout)]
public partial class ProjectTreeMainContentView : ReactiveUserControl<ProjectTreeMainContentViewModel>
{
    public ProjectTreeMainContentView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            d(this.Bind(ViewModel, vm => vm.FilteredText, v => v.projectSearchTextBox.Text));
            d(this.OneWayBind(ViewModel, vm => vm.ProjectTree.Name, v => v.projectTreeTitle.Text));
            // ItemsSource is assigned, not bound, so it is read once per activation; if
            // ProjectTree is replaced later, the tree keeps the old Children collection until the
            // view activates again. ViewModel is assumed non-null here.
            projectTreeView.ItemsSource = ViewModel!.ProjectTree.Children;
            // Selection flows only from the view to the view model, so setting SelectedItem in the
            // view model does not select a node in the tree.
            d(this.WhenAnyValue(v => v.projectTreeView.SelectedItem).BindTo(ViewModel, vm => vm.SelectedItem));

            // On right-click, the node under the cursor becomes selected and focused, so context
            // menu commands act on it; a click on empty space clears the current selection
            // instead.
            d(projectTreeView.Events().PreviewMouseRightButtonDown.Subscribe(args =>
            {
                // Walks up the visual tree from the element that was hit to the TreeViewItem that
                // contains it, if there is one.
                if (args.OriginalSource is DependencyObject dObject
                    && dObject.FindVisualAncestor<TreeViewItem>() is { } treeViewItem)
                {
                    treeViewItem.IsSelected = true;
                    treeViewItem.Focus();
                }
                else
                {
                    // With ItemsSource in use, SelectedItem is usually the data item rather than
                    // its container, so the cast gives null and the container is looked up by
                    // matching its DataContext to the selected item.
                    var selectedItem = projectTreeView.SelectedItem as TreeViewItem;
                    if (selectedItem is null && projectTreeView.SelectedItem != null)
                    {
                        selectedItem = projectTreeView.FindVisualChild<TreeViewItem>(t => t.DataContext == projectTreeView.SelectedItem);
                    }

                    if (selectedItem is not null)
                    {
                        selectedItem.IsSelected = false;
                    }
                }

                // Marking the preview event handled keeps the tree view from doing its own
                // right-button handling after this selection logic.
                args.Handled = true;
            }));

            // The toolbar buttons and the context menu items bind to the same commands, so a
            // command's CanExecute state enables or disables both.
            d(this.BindCommand(ViewModel, vm => vm.AddFiles, v => v.AddFilesButton));
            d(this.BindCommand(ViewModel, vm => vm.UploadProjectToMaster, v => v.UploadProjectToMasterButton));
            d(this.BindCommand(ViewModel, vm => vm.EditProjectProperties, v => v.EditProjectPropertiesButton));
            d(this.BindCommand(ViewModel, vm => vm.ShowDependencyManagerWindow, v => v.ShowDependencyManagerButton));
            d(this.BindCommand(ViewModel, vm => vm.ShowNugetManagerWindow, v => v.ShowNugetManagerButton));

            d(this.BindCommand(ViewModel, vm => vm.AddFiles, v => v.AddFilesItem));
            d(this.BindCommand(ViewModel, vm => vm.UploadProjectToMaster, v => v.UploadProjectToMasterItem));
            d(this.BindCommand(ViewModel, vm => vm.EditProjectProperties, v => v.EditProjectPropertiesItem));
            d(this.BindCommand(ViewModel, vm => vm.OpenFile, v => v.OpenFileMenuItem));
            d(this.BindCommand(ViewModel, vm => vm.RemoveFile, v => v.RemoveFileMenuItem));
            d(this.BindCommand(ViewModel, vm => vm.SetAsMain, v => v.SetMainFileMenuItem));
            d(this.BindCommand(ViewModel, vm => vm.RenameFile, v => v.RenameFileMenuItem));
            // A double-click anywhere on the tree runs OpenFile on whatever is selected at that
            // moment; InvokeCommand skips the call when the command cannot execute.
            d(projectTreeView.Events().MouseDoubleClick.Select(_ => Unit.Default)
                .InvokeCommand(ViewModel, vm => vm.OpenFile));

            d(this.BindInteraction(ViewModel, vm => vm.ShowOpenFileDialog,
                ShowOpenFileDialogHandler));
            d(this.BindInteraction(ViewModel, vm => vm.FileNotInCurrentDirectoryError,
                FileNotInCurrentDirectoryErrorHandler));
            d(this.BindInteraction(ViewModel, vm => vm.ShowProjectSetupDialog,
                ShowProjectSetupDialogHandler));
            d(this.BindInteraction(ViewModel, vm => vm.ShowDependencyManager,
                ShowDependencyManagerHandler));
            d(this.BindInteraction(ViewModel, vm => vm.ShowNugetManager,
                ShowNugetManagerHandler));
            d(this.BindInteraction(ViewModel, vm => vm.ShowRestorePackageDialog,
                ShowRestorePackageHandler));
            d(this.BindInteraction(ViewModel, vm => vm.ShowChangeFileInDependenciesDialog,
                ShowChangeFileInDependenciesDialogHandler));
            d(this.BindInteraction(ViewModel, vm => vm.ShowSaveChangeDialog,
                ShowSaveChangeDialogHandler));
            d(this.OneWayBind(ViewModel, vm => vm.ShowExlamenationIcon, v => v.DependencyExclamenationIcon.Visibility));
        });
    }

    /// <summary>
    /// Opens a multi-select dialog in the project's Catalog folder. On OK, the output is the chosen
    /// paths minus those whose extension equals FileExtensions.Pixproj under
    /// PlatformHelper.PathComparison, so picking two files where one has that extension yields a
    /// one-element array. On cancel, the output is null.
    /// </summary>
    private IObservable<Unit> ShowOpenFileDialogHandler(IInteractionContext<Unit, IEnumerable<string>> interaction)
    {
        var openFileDialog = new Microsoft.Win32.OpenFileDialog
        {
            Multiselect = true,
            CheckFileExists = true,
            InitialDirectory = ViewModel!.Catalog,
        };

        var answer = openFileDialog.ShowDialog() == true
            ? Array.FindAll(openFileDialog.FileNames, path => !string.Equals(Path.GetExtension(path), FileExtensions.Pixproj, PlatformHelper.PathComparison))
            : null;

        interaction.SetOutput(answer);

        return Observable.Return(Unit.Default);
    }

    /// <summary>
    /// Shows the files-not-in-directory error on the main thread and completes with Unit once the
    /// user closes the box.
    /// </summary>
    private IObservable<Unit> FileNotInCurrentDirectoryErrorHandler(IInteractionContext<Unit, Unit> interaction)
    {
        return Observable.Start(() =>
        {
            MessageBoxes.ShowError(this.GetWindow(), Messages.MessageBox_ProjectTree_FilesNotInDirectory_Message,
                Messages.MessageBox_ProjectTree_FilesNotInDirectory_Title);
            interaction.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// The ViewLoadAsyncTimeout feature flag decides which of the two setup windows is built. Both
    /// get the input view model and this control's window as owner. The output is true only when
    /// ShowDialog returns true, so both a false and a null result become false.
    /// </summary>
    private IObservable<Unit> ShowProjectSetupDialogHandler(IInteractionContext<MasterProjectSetupViewModel, bool> interaction)
    {
        return Observable.Start(() =>
        {
            ReactiveWindow<MasterProjectSetupViewModel>? view = null;

            if (RpaFeatureManager.Default.IsEnabled(Features.ViewLoadAsyncTimeout))
            {
                view =  new MasterProjectSetupViewNew
                {
                    ViewModel = interaction.Input,
                    Owner = this.GetWindow()
                };
            }
            else
            {
                view = new MasterProjectSetupView
                {
                    ViewModel = interaction.Input,
                    Owner = this.GetWindow()
                };
            }

            var answer = view.ShowDialog() == true;

            interaction.SetOutput(answer);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Resolves a DependencyManagerViewModel through the Splat Locator, hands it the input's
    /// project, and shows the window modally with no owner set; the output is set only after the
    /// window closes.
    /// </summary>
    private IObservable<Unit> ShowDependencyManagerHandler(IInteractionContext<ProjectTreeViewModel, Unit> context)
    {
        return Observable.Start(() =>
        {
            var viewModel = Locator.Current.GetService<DependencyManagerViewModel>();
            viewModel.SetRobotizationProject(context.Input.Project);

            new DependencyManagerView
            {
                ViewModel = viewModel
            }.ShowDialog();

            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Same flow as the dependency manager handler, with the NuGet manager view model and window.
    /// </summary>
    private IObservable<Unit> ShowNugetManagerHandler(IInteractionContext<ProjectTreeViewModel, Unit> context)
    {
        return Observable.Start(() =>
        {
            var viewModel = Locator.Current.GetService<NugetManagerViewModel>();
            viewModel.SetRobotizationProject(context.Input.Project);

            new NugetManagerView()
            {
                ViewModel = viewModel
            }.ShowDialog();

            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Same flow again, with the restore-package view model and window.
    /// </summary>
    private IObservable<Unit> ShowRestorePackageHandler(IInteractionContext<ProjectTreeViewModel, Unit> context)
    {
        return Observable.Start(() =>
        {
            var viewModel = Locator.Current.GetService<RestorePackageViewModel>();
            viewModel.SetRobotizationProject(context.Input.Project);

            new RestorePackageView()
            {
                ViewModel = viewModel
            }.ShowDialog();

            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// Shows a yes/no box with an empty title on the calling thread; the output is true only for
    /// Yes.
    /// </summary>
    private IObservable<Unit> ShowChangeFileInDependenciesDialogHandler(IInteractionContext<Unit, bool> interaction)
    {
        var result = MessageBoxes.Show(this.GetWindow(), Messages.MessageBox_ProjectTree_ChangeFileInDependencies_Message,
            string.Empty, MessageBoxButton.YesNo);
        interaction.SetOutput(result == MessageBoxResult.Yes);
        return Observable.Return(Unit.Default);
    }

    /// <summary>
    /// Maps the three-button answer to a nullable bool: Yes gives true, No gives false and Cancel
    /// gives null. Any other MessageBoxResult throws inside the scheduled action.
    /// </summary>
    private IObservable<Unit> ShowSaveChangeDialogHandler(IInteractionContext<Unit, bool?> interaction)
    {
        return Observable.Start(() =>
        {
            var answer = MessageBoxes.Show(Window.GetWindow(this), Messages.MessageBox_SaveChanges_ScriptAndProject,
                UIElements.MessageBoxes_ConfirmAction, MessageBoxButton.YesNoCancel);
            interaction.SetOutput(answer switch
            {
                MessageBoxResult.Yes => true,
                MessageBoxResult.No => false,
                MessageBoxResult.Cancel => null,
                _ => throw new Exception()
            });
        }, RxApp.MainThreadScheduler);
    }
}
