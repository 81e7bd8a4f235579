/*
 * Connects a restore-package window to its view model. While the window is active, it binds the
 * loading message text both ways, binds the load and close buttons to commands, and answers the
 * view model's close interaction by closing the window. Every binding ends when the window
 * deactivates.
 */
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using System;
using System.Reactive.Disposables;
using System.Windows;

namespace Studio.Views.ProjectScreen.Tools.DependencyManager
{
    /// <summary>
    /// Interaction logic for RestorePackageView.xaml
    /// </summary>
    public partial class RestorePackageView : ReactiveWindow<RestorePackageViewModel>
    {
        public RestorePackageView()
        {
            InitializeComponent();
            // Each binding is added to d, so it is removed on deactivation and created again on
            // the next activation.
            this.WhenActivated(d =>
            {
                this.Bind(
                    ViewModel,
                    vm => vm.LoadingMessage,
                    v => v.tbLoadingMessage.Text,
                    null,
                    null)
                .DisposeWith(d);

                this.BindCommand(
                    ViewModel,
                    vm => vm.LoadCommand,
                    v => v.btnLoad)
                .DisposeWith(d);

                this.BindCommand(
                    ViewModel,
                    vm => vm.CloseCommand,
                    v => v.btnClose)
                .DisposeWith(d);

                this.BindInteraction(
                    ViewModel,
                    vm => vm.CloseWindowInteraction,
                    CloseWindowHandler)
                .DisposeWith(d);
            });
            Title = Studio.LocalizationUI.UIElements.RestorePackageWindow_Title;
        }

        /// <summary>
        /// Runs Close on the main-thread scheduler, because a WPF window must be closed on its UI
        /// thread. Setting the output then completes the view model's pending interaction call.
        /// </summary>
        private IObservable<System.Reactive.Unit> CloseWindowHandler(IInteractionContext<System.Reactive.Unit, System.Reactive.Unit> context)
        {
            return System.Reactive.Linq.Observable.Start(() =>
            {
                Close();
                context.SetOutput(System.Reactive.Unit.Default);
            }, RxApp.MainThreadScheduler);
        }
    }
}
