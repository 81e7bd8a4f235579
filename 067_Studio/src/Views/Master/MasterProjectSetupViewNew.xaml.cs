/*
 * Code-behind for a window view whose feature attribute marks it enabled. While activated, it
 * shows the view model's routed views in RoutedViewHost, wires the create and select buttons to
 * view-model commands, and closes on Escape. Each binding is disposed with the activation scope,
 * so nothing outlives deactivation.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Studio.ViewModels.Master;
using FeatureAttribute = EVVIVIO.FeatureFlags.FeatureAttribute;
using Features = CodeContractor.FeatureManagement.Features;

namespace Studio.Views.Master;

using Studio.LocalizationUI;
using ReactiveUI;
using System.Windows;

[FeatureAttribute(Features.FeatureManagement, isEnabled: true)]
public partial class MasterProjectSetupViewNew
{
    public MasterProjectSetupViewNew()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // Navigation
            this.OneWayBind(ViewModel, vm => vm.Router, v => v.RoutedViewHost.Router).DisposeWith(d);

            // Bindings
            this.BindCommand(ViewModel, vm => vm.CreateProject, v => v.CreateProjectButton).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.SelectProject, v => v.SelectProjectButton).DisposeWith(d);

            // Only Escape passes the filter; any other key is ignored.
            this.Events().KeyDown.Where(args => args.Key == Key.Escape)
                .Subscribe(_ => { Close(); })
                .DisposeWith(d);
        });
    }
}
