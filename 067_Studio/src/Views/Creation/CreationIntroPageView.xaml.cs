using Studio.ViewModels.Creation;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Studio.Views.Creation
{
    /// <summary>
    /// Interaction logic for CreationIntroPageView.xaml
    /// </summary>
    [SingleInstanceView]
    public partial class CreationIntroPageView: ReactiveUserControl<CreationIntroPageViewModel>
    {
        public CreationIntroPageView()
        {
            this.InitializeComponent();
            // Activation waits until the view is loaded and has a ViewModel, so HandleActivation never binds
            // too early.
            this.WhenActivated(HandleActivation);
        }

        private void HandleActivation(CompositeDisposable d)
        {
            // Bindings are created on each activation and disposed with d on deactivation, so a
            // re-shown view never keeps a stale or duplicate binding to its view model.
            this.BindCommand(ViewModel, vm => vm.NavigateToProjectPageCommand, v => v.createProjectButton).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.NavigateToScriptPageCommand, v => v.createScriptButton).DisposeWith(d);
        }
    }
}
