/*
 * Connects a link editor: the button runs the view model's SelectLink command, and the ClickLink
 * interaction is answered here by opening the supplied address through ProcessHelper and then
 * completing with Unit.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VALVINOR.Engine.Helper;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels
{
    /// <summary>
    /// Interaction logic for LinkStepPropertyView.xaml
    /// </summary>
    [ViewContract(nameof(LinkStepPropertyView))]
    public partial class LinkStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        public LinkStepPropertyView()
        {
            this.InitializeComponent();
            
            this.WhenActivated(d =>
            {
                this.BindCommand(ViewModel, vm => vm.SelectLink, v => v.LinkButton)
                    .DisposeWith(d);

                this.BindInteraction(ViewModel, vm => vm.ClickLink, context =>
                {
                    // Handled on the main thread scheduler.
                    return Observable.StartAsync(async () =>
                    {
                        // The Uri constructor throws on a relative or malformed string, in which
                        // case SetOutput is never reached.
                        ProcessHelper.StartAndDispose(new Uri(context.Input).AbsoluteUri);
                        context.SetOutput(Unit.Default);
                    }, RxApp.MainThreadScheduler);
                }).DisposeWith(d);
            });
        }
    }
}
