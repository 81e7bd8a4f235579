/*
 * Binds the variables panel view model to a data grid, a toggleable content host and a rename menu
 * item while the control is activated, and disposes every binding and subscription when it
 * deactivates. Ctrl+C on the grid copies text from the current cell, picked by the column's
 * position. Renaming goes through a ReactiveUI interaction: the view model raises
 * ShowVariableRenameDialog, and the handler shows a modal dialog on the main thread and hands back
 * whether it was confirmed.
 */
using ReactiveUI;

using Studio.Project.Helpers;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using UI;
using UI.Windows;
using Studio.LocalizationUI;
using VALVINOR;
using System.Reactive.Disposables;

namespace Studio.Views.ProjectScreen.Panels
{
    public partial class VariablesPanelView : ReactiveUserControl<VariablesPanelViewModel>
    {
        public VariablesPanelView()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.Variables,
                    v => v.variablesDataGrid.ItemsSource)
                .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.IsContextDisabled,
                    v => v.toggleableViewHostContent.IsSecondaryContentActive)
                .DisposeWith(d);

                // Two-way binding: picking a row updates SelectedArgument, and setting
                // SelectedArgument in the view model moves the grid's selection.
                this.Bind(ViewModel, vm => vm.SelectedArgument,
                    v => v.variablesDataGrid.SelectedItem)
                .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.RenameVariableCommand,
                    v => v.renameMenuItem).DisposeWith(d);
                variablesDataGrid.Events().KeyDown
                    .Where(args => args.KeyboardDevice.Modifiers == ModifierKeys.Control && args.Key == Key.C)
                    .Subscribe(_ =>
                    {
                        DataGridCellInfo current = variablesDataGrid.CurrentCell;
                        // Only rows backed by a ContextVariableViewModel can be copied; any other
                        // current item ends the handler with nothing on the clipboard.
                        if (current.Item is not ContextVariableViewModel viewModel)
                            return;
                        string value;
                        // DisplayIndex is the on-screen position, so after a column reorder the
                        // copy follows what appears where: position 0 gives the name, 1 the type's
                        // representation, and any other position shows a message naming that index
                        // and copies nothing.
                        switch (current.Column.DisplayIndex)
                        {
                            case 0:
                                value = viewModel.Name;
                                break;
                            case 1:
                                value = viewModel.Type.Representation();
                                break;
                            default:
                                MessageBoxes.Show(Window.GetWindow(this), string.Format(Messages.MessageBox_ContextPanel_CopyColumnOutOfRangeFormat, current.Column.DisplayIndex), string.Empty);
                                return;

                        }
                        Clipboard.SetText(value);
                    }).DisposeWith(d);

                this.BindInteraction(ViewModel,
                    vm => vm.ShowVariableRenameDialog,
                    RenameVariableDialogHandler)
                .DisposeWith(d);


            });
        }

        IObservable<Unit> RenameVariableDialogHandler(
            IInteractionContext<RenameVariableViewModel, bool> interaction)
            => Observable
                .Start(() =>
                {
                    RenameVariableViewModel viewModel = interaction.Input;
                    // The dialog is modal, so the whole block runs on RxApp.MainThreadScheduler,
                    // where WPF windows must be created and shown.
                    Window window = WindowHelper.CreateStyledDialog(this.GetWindow());

                    window.Content = new RenameVariableView { ViewModel = viewModel };
                    window.SizeToContent = SizeToContent.WidthAndHeight;
                    window.Width = 500;
                    window.Title = global::Studio.LocalizationUI.UIElements.RenameVariableView_Title;
                    var dialogValue = window.ShowDialog();
                    // ShowDialog returns a nullable bool; both null and false map to false, so
                    // only an explicit true counts as a confirmed rename.
                    var isTrue = dialogValue.HasValue && dialogValue.GetValueOrDefault();
                    // This value completes the view model's interaction call, which receives it as
                    // its result.
                    interaction.SetOutput(isTrue);
                }, RxApp.MainThreadScheduler);
    }
}
