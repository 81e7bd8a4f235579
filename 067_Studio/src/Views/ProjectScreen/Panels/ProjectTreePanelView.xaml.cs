/*
 * Connects the panel's routed view host to the view model's router while the view is active, so
 * navigation in the view model changes the displayed child view.
 */
using System.Reactive.Disposables;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels;

public partial class ProjectTreePanelView 
{
    public ProjectTreePanelView()
    {
        InitializeComponent();

        this.WhenActivated((d) =>
        {
            this.OneWayBind(this.ViewModel,
                    vm => vm.Router,
                    v => v.RoutedViewHost.Router)
                .DisposeWith(d);
        });
    }
}
