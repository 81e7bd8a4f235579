/*
 * Code-behind for a WPF panel that shows script parameters in a data grid and edits them in place.
 * On activation it binds the grid's items and selection to the view model. It wires the copy,
 * paste, rename and delete menu items and the Ctrl+C, Ctrl+V, Ctrl+R and Delete keys to view model
 * commands, and answers the rename interaction with a modal dialog. XAML event handlers write
 * editor text into the `Parameter` bound as DataContext, commit grid edits, open a type browser
 * for the placeholder type item, and set the selected parameter's runner type.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ReactiveUI;
using Splat;
using Studio.Project.Helpers;
using Studio.Project.Controls.Editors;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools;
using UI;
using UI.Assistive;
using UI.ViewModels.TypeBrowser;
using UI.Views.TypeBrowser;

namespace Studio.Views.ProjectScreen.Panels
{
    public partial class ScriptParametersPanelView : ReactiveUserControl<ScriptParametersPanelViewModel>
    {
        public ScriptParametersPanelView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel,
                    vm => vm.ScriptParameters,
                    v => v.ParametersDataGrid.ItemsSource));

                // On deactivation this empties both the view model's selection collection and the
                // grid's own selection, so neither keeps rows from before the panel was
                // deactivated.
                d(Disposable.Create(() =>
                {
                    ViewModel.SelectedParameters?.Clear();
                    ParametersDataGrid.UnselectAll();
                }));

                d(this.OneWayBind(ViewModel,
                    vm => vm.SelectedParameters,
                    v => v.ParametersDataGridSelectionBehavior.SelectedItems));

                d(this.BindCommand(ViewModel,
                    vm => vm.CopyParametersCommand,
                    v => v.copyMenuItem));

                d(this.BindCommand(ViewModel,
                    vm => vm.PasteParametersCommand,
                    v => v.pasteMenuItem));

                d(this.BindCommand(ViewModel,
                    vm => vm.RenameParameterCommand,
                    v => v.renameMenuItem));

                d(this.BindCommand(ViewModel,
                    vm => vm.RemoveParameterCommand,
                    v => v.deleteMenuItem));

                d(this.BindInteraction(
                    ViewModel,
                    vm => vm.ShowParameterRenameDialog,
                    RenameParameterDialogHandler));

                // Ctrl+C listens on the tunnelling PreviewKeyDown and only when the key comes from
                // a cell; marking it handled there keeps it from reaching the grid's own key
                // handling.
                d(ParametersDataGrid.Events().PreviewKeyDown
                    .Where(e => e?.OriginalSource is DataGridCell && e.KeyboardDevice?.Modifiers == ModifierKeys.Control && e.Key == Key.C)
                    .Do(e => e.Handled = true)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, x => x.ViewModel.CopyParametersCommand));

                // Ctrl+V and Ctrl+R use the bubbling KeyDown and accept the key from anywhere
                // inside the grid, not just from cells.
                d(ParametersDataGrid.Events().KeyDown
                    .Where(e => e?.KeyboardDevice?.Modifiers == ModifierKeys.Control && e.Key == Key.V)
                    .Do(e => e.Handled = true)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, x => x.ViewModel.PasteParametersCommand));

                d(ParametersDataGrid.Events().KeyDown
                    .Where(e => e?.KeyboardDevice?.Modifiers == ModifierKeys.Control && e.Key == Key.R)
                    .Do(e => e.Handled = true)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, x => x.ViewModel.RenameParameterCommand));

                // Delete has no modifier check, so Shift+Delete or Ctrl+Delete also trigger it; it
                // invokes RemoveSelectedParameters rather than the command bound to the delete
                // menu item.
                d(ParametersDataGrid.Events().KeyDown
                    .Where(e => e.Key == Key.Delete)
                    .Do(e => e.Handled = true)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, x => x.ViewModel.RemoveSelectedParameters));
            });
        }

        /// <summary>
        /// The target property is chosen by the editor's Name: "NameTextBox" sets Name,
        /// "DescriptionCodeEditor" sets Description, and any other name sets
        /// DefaultValueExpression.
        /// </summary>
        private void CodeEditor_TextChanged(object sender, EventArgs e)
        {
            CodeEditor codeEditor = sender as CodeEditor;
            VALVINOR.Logic.Parameter parameter = codeEditor?.DataContext as VALVINOR.Logic.Parameter;
            if (parameter is null)
            {
                return;
            }

            if (codeEditor?.Name == "NameTextBox")
            {
                parameter.Name = codeEditor.Text;
            }
            else if (codeEditor?.Name == "DescriptionCodeEditor")
            {
                parameter.Description = codeEditor.Text;
            }
            else
            {
                parameter.DefaultValueExpression = codeEditor.Text;
            }
        }

        /// <summary>
        /// Although this handler takes TextChangedEventArgs, it still casts the sender to
        /// CodeEditor; for any other sender the cast yields null and the method returns. Only
        /// "DescriptionTextBox" maps to Description, and every other name goes to
        /// DefaultValueExpression.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CodeEditor codeEditor = sender as CodeEditor;
            VALVINOR.Logic.Parameter parameter = codeEditor?.DataContext as VALVINOR.Logic.Parameter;
            if (parameter is null)
            {
                return;
            }
            if (codeEditor?.Name == "DescriptionTextBox")
            {
                parameter.Description = codeEditor.Text;
            }
            else
            {
                parameter.DefaultValueExpression = codeEditor.Text;
            }
        }

        private void ParametersDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Pushes any pending cell edit into the bound item whenever the selected cells change.
            ParametersDataGrid.CommitEdit();
        }

        private void ScriptParameterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            // Requiring a removed item ignores the first selection, when nothing was chosen
            // before, and gives a previous item to restore on cancel.
            if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0 && e.AddedItems[0] == TypesManager.Placeholders.NewItem)
            {
                TypeBrowserViewModel typeBrowserVM = new TypeBrowserViewModel(ScriptParametersPanelViewModel.AllTypes);
                MainWindow mainWindow = this.GetWindow<MainWindow>();
                // The main window stays blurred while the modal type browser is open and is
                // unblurred after ShowDialog returns, whichever way it closed.
                mainWindow.BlurEffect();
                TypeBrowserWindow tbw = new TypeBrowserWindow() { ViewModel = typeBrowserVM, Owner = mainWindow };
                tbw.ShowDialog();

                if (typeBrowserVM.CreatedType is not null)
                {
                    // An already known type is reused; otherwise the created type is registered as
                    // a user type. Selecting it raises SelectionChanged again, but that item is
                    // not the placeholder, so the branch does not repeat.
                    TypeItem newType = TypesManager.FindType(typeBrowserVM.CreatedType);
                    if (newType is null)
                    {
                        newType = TypesManager.AddUserType(typeBrowserVM.CreatedType);
                    }
                    comboBox.SelectedItem = newType;
                }
                else
                {
                    // Cancelling the browser puts back the item that was selected before the
                    // placeholder.
                    comboBox.SelectedItem = e.RemovedItems[0];
                }

                mainWindow.UnBlurEffect();
                e.Handled = true;
            }
        }

        private IObservable<Unit> RenameParameterDialogHandler(IInteractionContext<RenameVariableViewModel, bool> interaction)
        {
            // Runs on the main thread scheduler because it builds and shows a WPF window.
            return Observable.Start(() =>
            {
                RenameVariableViewModel renameVariableViewModel = interaction.Input;

                Window renameVariableWindow = WindowHelper.CreateStyledDialog(this.GetWindow());

                renameVariableWindow.Content = new RenameVariableView() { ViewModel = renameVariableViewModel };
                renameVariableWindow.SizeToContent = SizeToContent.Height;
                renameVariableWindow.Width = 500;
                renameVariableWindow.Title = LocalizationUI.UIElements.RenameVariableView_Title;

                bool? result = renameVariableWindow.ShowDialog();

                // The output is true only when ShowDialog returns true; false and null both become
                // false.
                interaction.SetOutput(result is true);
            }, RxApp.MainThreadScheduler);
        }

        private void RunerType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = (ComboBox)sender;
            // Uses the grid's selected row, not the row that owns the combo box.
            var param = ParametersDataGrid.SelectedItem as VALVINOR.Logic.Parameter;
            if (param is not null)
            {
                var newType = cb.SelectedItem as RunnerTypeParameter;
                // If the chosen item is not a RunnerTypeParameter, the runner type falls back to
                // Text.
                param.RunnerType = newType?.scriptParameterType ?? VALVINOR.Enums.ScriptParameterType.Text;
            }
        }
    }
}
