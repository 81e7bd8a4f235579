/*
 * Connects the form-field queue editor's controls to its view model while the control is active.
 * It binds the add, remove-all, remove-selected and accept buttons to their commands, and the
 * grid's items and selection to the view model. It also adds the window-title and window-closing
 * helpers. Every binding joins the activation's disposable, so all are torn down on deactivation.
 * Two extra pipelines show an error label whenever the accept command cannot run and fill it with
 * the distinct duplicated keys.
 */
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Views.Editors
{
    public partial class FormFieldQueueView : ReactiveUserControl<FormFieldQueueViewModel>, IEditorView
    {
        public bool ForceClose { get; set; }
        public FormFieldQueueView()
        {
            this.InitializeComponent();

            // WhenActivated calls SetupBindings on every activation with a CompositeDisposable
            // that is disposed on deactivation, so bindings never pile up across re-activations.
            this.WhenActivated(SetupBindings);
        }

        private void SetupBindings(CompositeDisposable d)
        {
            this.BindCommand(this.ViewModel, vm => vm.AddParameterCommand, v => v.addParameterButton)
                .DisposeWith(d);

            this.BindCommand(this.ViewModel, vm => vm.RemoveAllParametersCommand, v => v.removeAllParametersButton)
                .DisposeWith(d);

            this.OneWayBind(this.ViewModel, vm => vm.Parameters, v => v.parametersDataGrid.ItemsSource)
                .DisposeWith(d);

            // Two-way: picking a row sets SelectedParameter, and setting it in the view model
            // moves the grid selection, which the remove-selected menu item depends on.
            this.Bind(this.ViewModel, vm => vm.SelectedParameter, v => v.parametersDataGrid.SelectedItem)
                .DisposeWith(d);

            this.BindCommand(this.ViewModel, vm => vm.RemoveSelectedParameterCommand, v => v.removeParameterMenuItem)
                .DisposeWith(d);

            this.BindWindowTitleToEditorName(this.ViewModel)
                .DisposeWith(d);

            this.BindCloseWindowOnEscKey(this.ViewModel)
                .DisposeWith(d);

            this.BindClosingEditorWindowLogic(this.ViewModel)
                .DisposeWith(d);

            this.BindForceCloseEditorWindowInteraction(this.ViewModel)
                .DisposeWith(d);

            this.BindClosingEditorDialogInteraction(this.ViewModel)
                .DisposeWith(d);

            // Changes visibility of duplicated fields error
            this.WhenAnyObservable(v => v.ViewModel!.AcceptChangesCommand.CanExecute)
                .Select(canSave => canSave ? Visibility.Collapsed : Visibility.Visible)
                .BindTo(this, v => v.duplicateErrorLabel.Visibility)
                .DisposeWith(d);

            // Modifies duplicated fields label content (lists all duplicated parameter names)
            this.WhenAnyValue(
                    v => v.ViewModel!.DuplicatedKeys,
                    v => v.ViewModel!.DuplicatedKeys.Count,
                    (duplicatedKeys, _) =>
                        $"{Studio.LocalizationUI.UIElements.FormFieldQueueView_DuplicatedKeys_Error}: {string.Join(", ", duplicatedKeys.Distinct())}")
                .BindTo(this, v => v.duplicateErrorLabel.Content)
                .DisposeWith(d);

            // Uses the same command as the visibility pipeline above, so the save button is
            // disabled exactly while the error label is visible.
            this.BindCommand(this.ViewModel, vm => vm.AcceptChangesCommand, v => v.saveAndTranformButton)
                .DisposeWith(d);
        }
    }
}
