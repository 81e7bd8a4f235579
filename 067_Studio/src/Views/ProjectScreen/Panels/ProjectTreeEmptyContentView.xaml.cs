/*
 * Code-behind that, while the view is active, binds the view model's CreateProject command to
 * CreateProjectButton and registers the view model's file-creation interaction handler. Both
 * registrations are disposed when the view deactivates.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.ProjectScreen.Panels;


namespace Studio.Views.ProjectScreen.Panels;

/// <summary>
/// Interaction logic for ProjectTreeEmptyContentView.xaml
/// </summary>
public partial class ProjectTreeEmptyContentView : ReactiveUserControl<ProjectTreeEmptyContentViewModel>
{
    public ProjectTreeEmptyContentView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(ViewModel,
                vm => vm.CreateProject,
                v => v.CreateProjectButton)
                .DisposeWith(d);

            this.BindFileCreationInteraction(ViewModel)
            .DisposeWith(d);
        });
    }
}
