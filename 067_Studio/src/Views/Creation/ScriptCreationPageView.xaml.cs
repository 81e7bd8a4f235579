/*
 * Runs the script creation page. It binds tabs, selection and the create and cancel commands in
 * the same way as the project page. It also answers two prompts with message boxes: a yes/no
 * overwrite confirmation from the view model, and file-creation errors raised through the shared
 * Error interaction. Both handlers are registered only while the view is active.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Interactions;
using Studio.LocalizationUI;
using Studio.ViewModels.Creation;
using UI;
using UI.Windows;

namespace Studio.Views.Creation
{
    [SingleInstanceView]
    public partial class ScriptCreationPageView
    {
        public ScriptCreationPageView()
        {
            this.InitializeComponent();
            this.WhenActivated(
                d =>
                {
                    this.OneWayBind(ViewModel, vm => vm.Tabs, v => v.tabControl.ItemsSource)
                        .DisposeWith(d);
                    this.Bind(ViewModel, vm => vm.SelectedTab, v => v.tabControl.SelectedItem)
                        .DisposeWith(d);
                    this.BindCommand(ViewModel, vm => vm.CreateCommand, v => v.createScriptButton)
                        .DisposeWith(d);
                    this.BindCommand(ViewModel, vm => vm.CancelCommand, v => v.cancelButton)
                        .DisposeWith(d);
                    this.BindInteraction(
                            ViewModel,
                            vm => vm.ConfirmOverwriteInteraction,
                            HandleConfirmOverwriteInteraction)
                        .DisposeWith(d);
                    // This handler is registered on a shared static interaction, not on the view
                    // model, so disposing it with d matters. Without that, the static interaction
                    // would keep referencing this view and keep answering errors after the view
                    // deactivates.
                    MessageInteractions.Error.RegisterHandler(HandleErrorInteraction)
                        .DisposeWith(d);
                });
        }

        private IObservable<System.Reactive.Unit> HandleConfirmOverwriteInteraction(
            IInteractionContext<System.Reactive.Unit, bool> context)
        {
            var result = MessageBoxes.Show(
                this.GetWindow()!,
                Messages.MessageBox_NewScriptWindow_CreateScript_ScriptExists,
                string.Empty,
                System.Windows.MessageBoxButton.YesNo);
            // Yes maps to true, which allows the overwrite. No yields false.
            context.SetOutput(result == System.Windows.MessageBoxResult.Yes);

            return Observable.Return(System.Reactive.Unit.Default);
        }

        private void HandleErrorInteraction(
            IInteractionContext<Exception, System.Reactive.Unit> context)
        {
            var exception = context.Input;
            var description = exception switch {
                IOException ioException => string.Format(
                    Messages.MessageBox_CreateFileError_IO_Format,
                    ioException.Message),
                UnauthorizedAccessException _
                    => Messages.MessageBox_CreateFileError_Unauthorized,
                _ => null
            };

            // Only an IOException, shown with its message, or an UnauthorizedAccessException gets
            // a box. For any other exception the output stays unset, so ReactiveUI passes the
            // error on to the next registered handler, or throws UnhandledInteractionException if
            // no handler answers it.
            if (description is not null)
            {
                _ = MessageBoxes.ShowError(
                    this.GetWindow()!,
                    description,
                    Messages.MessageBox_CreateFileError_Caption);
                context.SetOutput(System.Reactive.Unit.Default);
            }
        }
    }
}
