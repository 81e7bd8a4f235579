/*
 * Lists the view model's context variables in a grid and adds three actions to it: Ctrl+C copies
 * the current cell's text, a view-model interaction opens an object browser window, and leaving a
 * value editor applies the typed text back to the variable. The binding and both subscriptions are
 * created inside WhenActivated and disposed with it, so they exist only while the view is active.
 */
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Panels;
using VALVINOR;
using Studio.Project.Helpers;
using Studio.ViewModels.ProjectScreen.Tools;
using UI;
using UI.Windows;

namespace Studio.Views.ProjectScreen.Panels
{
    /// <summary>
    /// Логика взаимодействия для ContextVariablesPanelView.xaml
    /// </summary>
    public partial class ContextVariablesPanelView : ReactiveUserControl<ContextVariablesPanelViewModel>
    {
        public ContextVariablesPanelView()
        {
            this.WhenActivated(d =>
            {
                this.OneWayBind<ContextVariablesPanelViewModel, ContextVariablesPanelView, ReadOnlyObservableCollection<ContextVariableViewModel>, IEnumerable>(ViewModel,
                    vm => vm.Variables,
                    v => v.VariablesDataGrid.ItemsSource)
                    .DisposeWith(d);

                // The filter compares Modifiers for equality, so only plain Ctrl+C matches and
                // Ctrl+Shift+C is ignored.
                VariablesDataGrid.Events()
                    .KeyDown.Where((args) => args.KeyboardDevice.Modifiers == ModifierKeys.Control && args.Key == Key.C)
                    .Subscribe(_ =>
                    {
                        var cell = VariablesDataGrid.CurrentCell;
                        if (cell.Item is not ContextVariableViewModel variable)
                        {
                            return;
                        }
                        string value;
                        // Columns are chosen by on-screen DisplayIndex, so if the user reorders
                        // columns a different value is copied.
                        switch (cell.Column.DisplayIndex)
                        {
                            case 0:
                                value = variable.Name;
                                break;
                            case 1:
                                value = variable.Type.Representation();
                                break;
                            case 2:
                                // A variable with no value copies an empty string instead of
                                // passing null to the clipboard.
                                value = variable.Value?.ToString() ?? string.Empty;
                                break;
                            default:
                                // Any column beyond the third shows a message containing its index
                                // and copies nothing.
                                MessageBoxes.Show(Window.GetWindow(this),
                                    string.Format(Messages.MessageBox_ContextPanel_CopyColumnOutOfRangeFormat, cell.Column.DisplayIndex));
                                return;
                        }
                        Clipboard.SetText(value);
                    })
                    .DisposeWith(d);

                // The handler answers the view model's request with the variable to inspect, and
                // SetOutput completes it.
                this.BindInteraction(ViewModel,
                    vm => vm.ShowObjectExporer,
                    interaction =>
                    {
                        var variable = interaction.Input;
                        var window = WindowHelper.CreateObjectBrowserWindow(
                            new ObjectExplorerViewModel(variable.Value),
                            this.GetWindow()
                        );
                        window.Title = $"{variable.Name} ({variable.Type.Representation()})";
                        // Show opens the window without blocking, so the interaction finishes
                        // straight away while the window stays open.
                        window.Show();
                        interaction.SetOutput(Unit.Default);
                        return Observable.Return(Unit.Default);
                    })
                    .DisposeWith(d);
            });
            InitializeComponent();
        }

        private void DefaultValueExpression_LostFocus(object sender, RoutedEventArgs e)
        {
            var codeEditor = sender as Project.Controls.Editors.CodeEditor;
            // Nothing runs when the sender is not a code editor bound to a variable or its text is
            // null. It also skips text that matches the current value's string, so losing focus
            // without a change does not re-run an assignment.
            if (codeEditor?.DataContext is not ContextVariableViewModel vm || codeEditor.Text == null || vm.Value?.ToString() == codeEditor.Text)
            {
                return;
            }
            // The edit becomes an assignment statement, for example name "x" and text "5" give "x
            // = 5", run against the run's context, which keeps the assigned value.
            var expression = vm.Name + " = " + codeEditor.Text;
            try
            {
                // The trailing semicolon turns the assignment into a complete statement, which is
                // run with the view model's namespaces.
                VALVINOR.Engine.Coder.ExecuteCode(expression + ";", ViewModel.Namespaces, ViewModel.Context);
            }
            catch (Exception exc)
            {
                // Any failure, such as a syntax error in the typed text, is shown as an error box
                // with the exception message.
                MessageBoxes.ShowError(MessageBoxButton.OK, exc.Message, Messages.MessageBox_Error_Title);
            }
        }
    }
}
