/*
 * Binds the project property form to its view model while the view is active. Directory and
 * version are shown one way only, so edits in those boxes never reach the view model. The name box
 * is two-way, and its text is cleaned on the way back. Confirm and Cancel buttons invoke view
 * model commands.
 */
using System.Reactive.Disposables;
using VALVINOR.Extensions;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels;

[Feature(CodeContractor.FeatureManagement.Features.MasterProjectUiImnplementation, isEnabled: false)]
public partial class ProjectTreePropertyContentView
{
    public ProjectTreePropertyContentView()
    {
        this.InitializeComponent();

        this.WhenActivated((d) =>
        {
            this.OneWayBind(
                    this.ViewModel, 
                    vm => vm.ProjectDirectory,
                    v => v.ProjectDirectoryTextBox.Text
                )
                .DisposeWith(d);
          
            // The view-to-model converter runs typed text through ReplaceInvalidFileNameChars, so
            // ProjectName only receives the cleaned string. The model-to-view direction passes the
            // name through unchanged.
            this.Bind(
                    this.ViewModel, 
                    vm => vm.ProjectName,
                    v => v.ProjectNameTextBox.Text,
                    name => name,
                    text => text.ReplaceInvalidFileNameChars()
                )
                .DisposeWith(d);
          
            this.OneWayBind(
                    this.ViewModel, 
                    vm => vm.ProjectVersion,
                    v => v.ProjectVersionTextBox.Text
                    )
                .DisposeWith(d);

            this.BindCommand(
                    this.ViewModel, 
                    vm => vm.Confirm,
                    vw => vw.ConfirmButton)
                .DisposeWith(d);
            
            this.BindCommand(
                    this.ViewModel, 
                    vm => vm.Cancel,
                    vw => vw.CancelButton)
                .DisposeWith(d);
        });
    }
}
