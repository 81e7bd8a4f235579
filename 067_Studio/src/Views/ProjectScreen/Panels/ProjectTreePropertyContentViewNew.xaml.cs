/*
 * Wires the project property panel to its view model while the control is active: directory and
 * version are display-only, the name is edited both ways, and the confirm button runs the Confirm
 * command.
 */
using VALVINOR.Extensions;
using CodeContractor.FeatureManagement;
using ObsaNex.Assemblies;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using System.Reactive.Disposables;

namespace Studio.Views.ProjectScreen.Panels;

/// <summary>
/// ProjectTreePropertyContentViewNew.xaml 的交互逻辑
/// </summary>
[Feature(Features.NewRockTree, true)]
public partial class ProjectTreePropertyContentViewNew : ReactiveUserControl<ProjectTreePropertyContentViewModel>
{
    public ProjectTreePropertyContentViewNew()
    {
        InitializeComponent();

        // Bindings are created on each activation and disposed with the composite on deactivation,
        // so reattaching the view does not stack duplicate bindings.
        this.WhenActivated(HandleActivation);
    }

    private void HandleActivation(System.Reactive.Disposables.CompositeDisposable d)
    {
        this.OneWayBind(ViewModel, vm => vm.ProjectDirectory, v => v.ProjectDirectoryTextBox.Text).DisposeWith(d);

        // The view model's name reaches the box unchanged, while typed text passes through
        // ReplaceInvalidFileNameChars before it is written back to ProjectName.
        this.Bind(ViewModel, vm => vm.ProjectName, v => v.ProjectNameTextBox.Text, name => name,
            text => text.ReplaceInvalidFileNameChars()
            ).DisposeWith(d);

        this.OneWayBind(ViewModel, vm => vm.ProjectVersion, v => v.ProjectVersionTextBox.Text).DisposeWith(d);
        this.BindCommand(ViewModel, vm => vm.Confirm, v => v.ConfirmButton).DisposeWith(d);
    }
}
