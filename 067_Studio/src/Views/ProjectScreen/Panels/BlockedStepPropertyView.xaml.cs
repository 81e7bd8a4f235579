/*
 * Shows a step property's value as read-only text and connects a row of buttons to the value
 * editor view model's commands and dialogs. All wiring happens inside WhenActivated: one-way
 * bindings mirror the value text, the edit state, the errors and the warnings, and CanExecute
 * streams set the Visibility of the command buttons. Interaction bindings link the view model's
 * requests to dialogs and the date-time picker. Every subscription is added to the activation
 * disposable, so it is removed on deactivation and created again on the next activation.
 */
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Studio.Views.ProjectScreen.Panels
{
    [ViewContract("BlockedStepPropertyView")]
    public partial class BlockedStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        public BlockedStepPropertyView()
        {
            // Creates the named controls that the bindings below refer to.
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.StepPropertyValue.ValueRepresentation, v => v.PropertyValueBlockedEditor.Text).DisposeWith(d);

                // While the property is being edited, the edit button shows its border.
                this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.EditPropertyButton.IsBorderEnabled).DisposeWith(d);

                // The converter inverts the flag, so the element selector button is disabled while
                // editing (IsBeingEdited true gives IsEnabled false).
                this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.SelectUiOrWebElementButton.IsEnabled, value => !value).DisposeWith(d);

                // Preview handles the press as it tunnels down, before the text box reacts. The
                // filter lets a click start EditProperty only while IsBeingEdited is true, and
                // other clicks are dropped.
                PropertyValueBlockedEditor.Events().PreviewMouseLeftButtonDown.Where(_ => ViewModel.IsBeingEdited).Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.EditProperty)
                    .DisposeWith(d);

                // ObserveOnDispatcher moves each change onto the UI thread before the icon is
                // touched, and the HaveErrors flag becomes the icon's Visibility.
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HaveErrors).ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon.Visibility)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.ErrorString).ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon.ToolTip)
                    .DisposeWith(d);

                // Works like the error icon, driven by HasWarnings.
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HasWarnings).ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.Visibility)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.WarningsString).ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.ToolTip)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.EditProperty, v => v.EditPropertyButton).DisposeWith(d);

                // WhenAnyObservable switches to the new command's CanExecute whenever ViewModel is
                // replaced, so the button's visibility follows the current command.
                this.WhenAnyObservable(x => x.ViewModel.EditProperty.CanExecute)
                    .BindTo(this, v => v.EditPropertyButton.Visibility).DisposeWith(d);

                this.BindShowEditorDialogInteraction().DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.SelectUiOrWebElement, v => v.SelectUiOrWebElementButton).DisposeWith(d);

                this.WhenAnyObservable(x => x.ViewModel.SelectUiOrWebElement.CanExecute)
                    .BindTo(this, v => v.SelectUiOrWebElementButton.Visibility).DisposeWith(d);

                this.BindShowElementSelectorInteraction().DisposeWith(d);
                this.BindShowElementSelectorErrorInteraction().DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.SelectImage, v => v.SelectImageButton).DisposeWith(d);

                this.WhenAnyObservable(x => x.ViewModel.SelectImage.CanExecute)
                    .BindTo(this, v => v.SelectImageButton.Visibility).DisposeWith(d);

                this.BindShowScreenRegionSelectorInteraction().DisposeWith(d);

                // One button serves both commands and shows if either can run; for example, file
                // false and directory true leaves it visible.
                this.WhenAnyObservable(x => x.ViewModel.SelectFilePath.CanExecute, x => x.ViewModel.SelectDirectoryPath.CanExecute, (canSelectFile, canSelectDirectory) => canSelectFile || canSelectDirectory)
                    .BindTo(this, v => v.SelectFileOrDirectoryButton.Visibility).DisposeWith(d);

                // A click only opens the button's context menu. Its two items then run
                // SelectFilePath or SelectDirectoryPath.
                SelectFileOrDirectoryButton.Events().Click.Select(_ => true).BindTo(this, v => v.SelectFileOrDirectoryButton.ContextMenu.IsOpen).DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.SelectFilePath, v => v.SelectFilePathMenuItem).DisposeWith(d);
                this.BindShowFileDialogInteraction().DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.SelectDirectoryPath, v => v.SelectDirectoryPathMenuItem).DisposeWith(d);
                this.BindShowDirectoryDialogInteraction().DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.SelectDateTime, v => v.SelectDateTimeButton).DisposeWith(d);

                // A ReactiveCommand reports CanExecute false while it runs. The IsExecuting term
                // keeps the button visible while the picker is open.
                this.WhenAnyObservable(x => x.ViewModel.SelectDateTime.CanExecute, x => x.ViewModel.SelectDateTime.IsExecuting, (canExecute, isExecuting) => canExecute || isExecuting)
                    .BindTo(this, v => v.SelectDateTimeButton.Visibility).DisposeWith(d);

                // Only a DateTime value reaches the picker; null or any other type clears it to
                // null.
                this.OneWayBind(ViewModel, vm => vm.StepPropertyValue.Value, v => v.SelectDateTimeCalendar.Value, value => value is DateTime dateTime ? dateTime : (DateTime?)null).DisposeWith(d);

                // Opens the date-time picker and waits until the user closes it. If the current
                // value is unset, the picker is seeded with the current time first. The
                // interaction output is then the picker's value.
                this.BindInteraction(ViewModel, vm => vm.ShowDateTimePicker, context => Observable.StartAsync(async () =>
                {
                    var timePicker = SelectDateTimeCalendar;
                    // GetValueOrDefault maps null to default(DateTime), so both an empty picker
                    // and DateTime.MinValue count as unset.
                    if (timePicker.Value.GetValueOrDefault() == default)
                    {
                        timePicker.Value = DateTime.Now;
                    }

                    // The picker must be opened before the wait below, which completes on the
                    // first IsOpen value that is false.
                    timePicker.IsOpen = true;

                    // Waits for IsOpen to turn false. It does not matter whether the user
                    // confirmed or dismissed the picker, so the output is always taken from
                    // whatever value the picker holds at that point.
                    await timePicker.WhenAnyValue(c => c.IsOpen).FirstAsync(isOpen => isOpen == false);

                    // The picker's own value is used rather than its display text, so the display
                    // format and culture do not matter. A cleared picker yields the default value.
                    var parsedDate = timePicker.Value.GetValueOrDefault();

                    // Completes the interaction and hands the DateTime back to the view model.
                    context.SetOutput(parsedDate);
                }, RxApp.MainThreadScheduler)).DisposeWith(d);
            });
        }
    }
}
