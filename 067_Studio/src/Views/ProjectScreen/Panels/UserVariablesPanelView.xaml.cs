/*
 * Binds a grid of user variables and its context-menu items to the view model's commands, and maps
 * grid key presses (Ctrl+C, Ctrl+V, Ctrl+R, Delete) to those same commands. All bindings and
 * subscriptions are made inside WhenActivated and disposed together when the view deactivates. The
 * view model asks for a rename through an interaction, and the view answers it with a modal
 * dialog. Code-behind handlers write editor text back to the bound variable, open a type browser
 * when the new-item placeholder is picked in a type combo box, and commit pending edits when cell
 * selection changes.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VALVINOR.Logic.Params;
using DynamicData.Binding;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.Project.Controls.Editors;
using Studio.Project.Helpers;
using Studio.Utils.Extensions;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools;
using UI;
using UI.Assistive;
using UI.ViewModels.TypeBrowser;
using UI.Views.TypeBrowser;
using TextBox = System.Windows.Controls.TextBox;

namespace Studio.Views.ProjectScreen.Panels;

public partial class UserVariablesPanelView : ReactiveUserControl<UserVariablesPanelViewModel>
{
    public UserVariablesPanelView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.UserVariables, v => v.variablesDataGrid.ItemsSource).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SelectedVariables, v => v.VariablesDataGridSelectionBehavior.SelectedItems).DisposeWith(d);
            
            this.BindCommand(ViewModel, vm => vm.RenameVariableCommand, v => v.renameMenuItem).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.DeleteVariableCommand, v => v.deleteMenuItem).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.CopyVariablesCommand, v => v.copyMenuItem).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.PasteVariablesCommand, v => v.pasteMenuItem).DisposeWith(d);
            
            // Copy listens on the tunnelling PreviewKeyDown, which reaches the handler before the
            // grid handles the key. Marking it handled keeps the grid's own copy from also
            // running, and only presses that originate in a cell count.
            variablesDataGrid.Events().PreviewKeyDown
                .Where(e => e is { OriginalSource: DataGridCell, KeyboardDevice.Modifiers: ModifierKeys.Control } && e.Key == Key.C)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.CopyVariablesCommand).DisposeWith(d);

            // One KeyDown stream feeds three separate subscriptions, each filtering for its own
            // key.
            var keysObservable = variablesDataGrid.Events().KeyDown;

            keysObservable
                .Where(e => e is { KeyboardDevice.Modifiers: ModifierKeys.Control } && e.Key == Key.V)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.PasteVariablesCommand).DisposeWith(d);
            
            keysObservable
                .Where(e => e is { KeyboardDevice.Modifiers: ModifierKeys.Control } && e.Key == Key.R)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.RenameVariableCommand).DisposeWith(d);
            
            // Unlike the other shortcuts, Delete is matched whatever modifiers are held.
            keysObservable.Where(e => e.Key == Key.Delete)
                          .Do(e => e.Handled = true)
                          .Select(_ => Unit.Default)
                          .InvokeCommand(this, v => v.ViewModel.DeleteVariableCommand).DisposeWith(d);
            
            this.BindInteraction(ViewModel, vm => vm.ShowVariableRenameDialogInteraction, HandleRenameVariableDialogInteraction).DisposeWith(d);
        });
    }
    
    // handlers

    void HandleCodeEditorTextChanged(object sender, EventArgs e)
    {
        // Only a CodeEditor whose DataContext is a Variable is updated; other senders are ignored.
        if (sender is CodeEditor { DataContext: Variable variable} codeEditor)
        {
            variable.DefaultValueExpression = codeEditor.Text;
        }
    }

    IObservable<Unit> HandleRenameVariableDialogInteraction(IInteractionContext<RenameVariableViewModel, bool> interaction)
    {
        // The dialog must run on the UI thread, so the work is scheduled on the main-thread
        // scheduler. ShowDialog blocks until the window closes, and the observable completes after
        // the output is set.
        return Observable.Start(() =>
        {
            var renameViewModel = interaction.Input;
            var window = WindowHelper.CreateStyledDialog(this.GetWindow());
            window.Content = new RenameVariableView()
            {
                ViewModel = renameViewModel
            };
            window.SizeToContent = SizeToContent.Height;
            window.Width = 500;
            window.Title = UIElements.RenameVariableView_Title;
            
            // ShowDialog returns a nullable bool; both null and false become false.
            var result = window.ShowDialog() is true ? true : false;
            interaction.SetOutput(result);
            
        }, RxApp.MainThreadScheduler);
    }

    void HandleScriptVariableComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var comboBox = (ComboBox)sender;
        
        // Requiring a removed item means the browser opens only when the user switches from an
        // existing type to the placeholder. This also guarantees that RemovedItems[0] exists for
        // the revert below.
        if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0 && e.AddedItems[0] == TypesManager.Placeholders.NewItem)
        {
            var typeBrowserViewModel = new TypeBrowserViewModel(UserVariablesPanelViewModel.AllTypes);
            var mainWindow = this.GetWindow<MainWindow>();
            
            // If no MainWindow is found, the using receives null and no blur is applied.
            using (mainWindow?.BlurContent())
            {
                var newTypeWindow = new TypeBrowserWindow { ViewModel = typeBrowserViewModel, Owner = mainWindow };

                if (newTypeWindow.ShowDialog() is true)
                {
                    if (typeBrowserViewModel.CreatedType == null)
                    {
                        return; 
                    }
                    
                    // An existing type with the same definition is reused; otherwise the created
                    // type is registered first.
                    var newType = TypesManager.FindType(typeBrowserViewModel.CreatedType) ?? TypesManager.AddUserType(typeBrowserViewModel.CreatedType);
                    
                    comboBox.SelectedItem = newType;
                }
                else
                {
                    // Restoring the previous item raises SelectionChanged again, but the
                    // placeholder is then the removed item, so the browser doesn't reopen.
                    comboBox.SelectedItem = e.RemovedItems[0];
                }
            }
            
            e.Handled = true;
        }
    }
    
    void HandleVariablesDataGridSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
    {
        // Commits any in-progress cell edit whenever the selected cells change.
        variablesDataGrid.CommitEdit();
    }
}
