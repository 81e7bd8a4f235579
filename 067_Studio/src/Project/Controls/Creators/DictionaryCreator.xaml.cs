/*
 * Hosts a dictionary editor bound to its view model through ReactiveUI, and each binding made on
 * activation is disposed with that activation scope. The items list feeds the grid, three buttons
 * drive the clear, add-column and accept commands, and shared helpers tie the window title, the
 * Esc key and the closing prompts to the view model. Code-behind writes each CodeEditor's text
 * into its row's ArgumentItem and removes a row's item from Items when its delete button is
 * clicked.
 */
using VALVINOR.Core;
using ReactiveUI;
using Studio.ViewModels.Editors;
using Studio.Views.Editors;
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Project.Controls.Creators;
public sealed partial class DictionaryCreator : ReactiveUserControl<DictionaryCreatorViewModel>, IEditorView
{
    public DictionaryCreator()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel,
                vm => vm.Items,
                v => v.itemsDataGrid.ItemsSource)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ClearAllCommand,
                v => v.clearAllButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AddColumnCommand,
                v => v.addColumnButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AcceptChangesCommand,
                v => v.okButton)
                .DisposeWith(d);
            this.BindWindowTitleToEditorName(ViewModel)
                .DisposeWith(d);
            this.BindCloseWindowOnEscKey(ViewModel)
                .DisposeWith(d);
            this.BindClosingEditorWindowLogic(ViewModel)
                .DisposeWith(d);
            this.BindForceCloseEditorWindowInteraction(ViewModel)
                .DisposeWith(d);
            this.BindClosingEditorDialogInteraction(ViewModel)
                .DisposeWith(d);
        });
    }

    public bool ForceClose { get; set; }

    private void CodeEditor_TextChanged(object sender,
    EventArgs e)
    {
        if (sender is Project.Controls.Editors.CodeEditor editor)
        {
            if (editor is not null)
            {
                if (editor.DataContext is ArgumentItem item)
                {
                    // The editor named NameCodeEditor sets the argument name, and any other
                    // CodeEditor in the row sets the expression, on every text change.
                    if (editor.Name == "NameCodeEditor")
                    {
                        item.ArgumentName = editor.Text;
                    }
                    else
                    {
                        item.Expression = editor.Text;
                    }
                }
            }
        }
    }

    private void DeleteButton_Click(object sender,
            RoutedEventArgs e)
    {
        // The button's DataContext is its row's item, so that entry is removed from the view
        // model's collection.
        ViewModel.Items.Remove((sender as Button).DataContext as ArgumentItem);
    }
}
