/*
 * Runs the project creation page. When the view activates, it feeds the view model's tabs and
 * selected tab into a tab control, connects the create and cancel buttons to commands, and answers
 * the view model's directory-exists interaction with an OK message box. Every binding is added to
 * the activation disposable, so each one is removed when the view deactivates and set up again on
 * the next activation.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.Creation;
using UI;
using UI.Windows;

namespace Studio.Views.Creation
{
    [SingleInstanceView]
    public partial class ProjectCreationPageView
    {
        public ProjectCreationPageView()
        {
            this.InitializeComponent();
            this.WhenActivated(
                d =>
                {
                    this.OneWayBind(ViewModel, vm => vm.Tabs, v => v.tabControl.ItemsSource)
                        .DisposeWith(d);
                    // This is a two-way binding, unlike the Tabs binding. Choosing a tab in the
                    // control writes SelectedTab back to the view model.
                    this.Bind(ViewModel, vm => vm.SelectedTab, v => v.tabControl.SelectedItem)
                        .DisposeWith(d);
                    this.BindCommand(ViewModel, vm => vm.CreateCommand, v => v.createProjectButton)
                        .DisposeWith(d);
                    this.BindCommand(ViewModel, vm => vm.CancelCommand, v => v.cancelButton)
                        .DisposeWith(d);
                    this.BindInteraction(
                            ViewModel,
                            vm => vm.NotifyDirectoryExistsInteraction,
                            HandleNotifyDirectoryExistsInteraction)
                        .DisposeWith(d);
                });
        }

        private IObservable<System.Reactive.Unit> HandleNotifyDirectoryExistsInteraction(
            IInteractionContext<string, System.Reactive.Unit> context)
        {
            var directoryName = context.Input;

            // The input directory name fills the format placeholder. The box offers only OK, so
            // its result is discarded.
            _ = MessageBoxes.Show(
                this.GetWindow()!,
                string.Format(Messages.MessageBox_DirectoryExistsFormat, directoryName),
                string.Empty,
                System.Windows.MessageBoxButton.OK);

            context.SetOutput(System.Reactive.Unit.Default);

            return Observable.Return(System.Reactive.Unit.Default);
        }
    }
}
