using VALVINOR.Enums;
using Ookii.Dialogs.Wpf;
using ReactiveUI;
using Splat;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Enums;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UI;
using UI.Assistive;
using UI.ViewModels;
using UI.ViewModels.TypeBrowser;
using UI.Views.TypeBrowser;

namespace Studio.Views.ProjectScreen.Tools
{

    public partial class CreateVSProjectView : ReactiveWindow<CreateVSProjectViewModel>
    {


        public CreateVSProjectView()
        {
            InitializeComponent();

            // Bindings are made on each activation and released with the disposables on
            // deactivation.
            this.WhenActivated(BindControls);

       
        }

        private void BindControls(CompositeDisposable disposables)
        {
            this.Bind(ViewModel, vm => vm.FolderName, v => v.folderNameTextBox.Text)
                .DisposeWith(disposables);

            this.Bind(ViewModel, vm => vm.ActivityName, v => v.activityNameTextBox.Text)
                .DisposeWith(disposables);

            this.Bind(ViewModel, vm => vm.ProjectPath, v => v.projectPathTextBox.Text)
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.BrowseFilePath, v => v.browseFilePathButton)
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.AddParameter, v => v.addParameterButton)
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.RemoveAllParameters, v => v.removeAllParametersButton)
                .DisposeWith(disposables);

            this.OneWayBind(ViewModel, vm => vm.ScriptParameters, v => v.argumentsDataGrid.ItemsSource)
                .DisposeWith(disposables);

            this.Bind(ViewModel, vm => vm.SelectedScriptParameter, v => v.argumentsDataGrid.SelectedItem)
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.RemoveSelectedParameter, v => v.removeArgumentMenuItem)
                .DisposeWith(disposables);

            // The orientations are shown with their display names
            this.OneWayBind(ViewModel, vm => vm.ParameterOrientations, v => v.orientationsComboBox.ItemsSource,
                    orientations => orientations.Select(EnumHelper.GetDisplayValue<ParameterOrientation>).ToArray())
                .DisposeWith(disposables);

            this.BindCommand(ViewModel, vm => vm.CreateTemplateProject, v => v.createTemplateProjectButton)
                .DisposeWith(disposables);

            // The Create button is visible only while the command can execute, so it hides
            // while a creation is running or the inputs are not valid and shows when it is ready.
            this.WhenAnyObservable(v => v.ViewModel.CreateTemplateProject.CanExecute)
                .Select(canExecute => canExecute ? Visibility.Visible : Visibility.Collapsed)
                .BindTo(this, v => v.createTemplateProjectButton.Visibility)
                .DisposeWith(disposables);

            // The window is closed once the project has been created
            this.WhenAnyObservable(v => v.ViewModel.CreateTemplateProject)
                .Subscribe(_ => Close())
                .DisposeWith(disposables);

            this.BindInteraction(ViewModel, vm => vm.ShowSingleFileSelectionDialogInteraction, ShowSingleFileSelectionDialogHandler)
                .DisposeWith(disposables);
        }

  
        private IObservable<Unit> ShowSingleFileSelectionDialogHandler(IInteractionContext<Unit, string> interaction)
        {
            // The save dialog starts from the folder name, so the suggested file name follows what
            // the user typed.
            var dialog = new VistaSaveFileDialog
            {
                FileName = ViewModel.FolderName
            };

            // A cancelled or closed dialog gives null to the view model; ShowDialog returns a
            // nullable bool, so only true counts as confirmed.
            interaction.SetOutput(dialog.ShowDialog(this.GetWindow()) == true
                ? dialog.FileName
                : null);


            return Observable.Return(Unit.Default);


        }




        // Triggered when the user select a script  argument type
        // When the new type item is selected
        // Triggered twice when selectionChanged is call
        // First time when a type is deselected (e.RemovedItems) and user select the new type item
        // Second time when the new type is selected (e.AddedItems)
        private void ScriptParameterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            var sourceComboBox = (ComboBox)sender;

            // Only a change from an existing type to the "new item" placeholder opens the type
            // browser; the initial selection (nothing removed) and normal type picks return here.
            if (e.AddedItems.Count == 0 || e.RemovedItems.Count == 0 || e.AddedItems[0] != TypesManager.Placeholders.NewItem)
            {
                return;
            }


            // We create a vm to load a view to show user the types list and select a new type
            var vmTypesLoader = new TypeBrowserViewModel(ViewModel.AllTypes.Select(t => t.Type).OfType<Type>());

            var typesLoaderWindow = new TypeBrowserWindow
            {
                ViewModel = vmTypesLoader
            };

            var result = typesLoaderWindow.ShowDialog();

            if (result == true)
            {
                // We get the type from the dialog
                var newType = TypesManager.FindType(vmTypesLoader.CreatedType);

                // A type the browser created that is not yet known is registered as a user type
                // before it is selected, so the same type is found next time.
                if (newType == null)
                {
                    newType = TypesManager.AddUserType(vmTypesLoader.CreatedType);
                }

                // We set the selected item to the current combobox
                sourceComboBox.SelectedItem = newType;

            }
            else
            {
                // We set the removed item again
                sourceComboBox.SelectedItem = e.RemovedItems[0];
            }

            // Marks the event handled so it does not bubble on to the DataGrid after the selection
            // has been replaced.
            e.Handled = true;

  
        }



    }
}
