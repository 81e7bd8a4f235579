/*
 * Binds the master project picker to its view model: a spinner tracks project loading, the list
 * shows and selects projects, and each completed Confirm run closes the hosting window with a true
 * dialog result.
 */
using VALVINOR.Master.Projects;
using CodeContractor;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using Studio.ViewModels.Master;
using UI;

namespace Studio.Views.Master;

[Feature(CodeContractor.FeatureManagement.Features.MasterConnectionHandler, false)]
public partial class MasterProjectSelectionView
{
    public MasterProjectSelectionView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {

            // The spinner's visibility follows whether LoadProjects is running; adding the
            // subscription to d ends it on deactivation.
            d.Add(this.WhenAnyObservable(v => v.ViewModel.LoadProjects.IsExecuting)
                .BindTo(this, x => x.busyStatusSpinner.Visibility));
            this.OneWayBind(ViewModel, vm => vm.HasProjects, v => v.ListView.Visibility).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Projects, v => v.ListView.ItemsSource).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.SelectedProject, v => v.ListView.SelectedItem).DisposeWith(d);

            this.BindCommand(ViewModel, vm => vm.Confirm, v => v.ConfirmButton).DisposeWith(d);

            // Emits once per finished Confirm execution, so the window closes after the command
            // completes, not merely on click.
            d.Add(this.WhenAnyObservable(x => x.ViewModel.Confirm)
                .Subscribe(_ =>
                {
                    this.GetWindow().DialogResult = true;
                }));
            this.BindCommand(ViewModel, vm => vm.GoBack, v => v.BackButton).DisposeWith(d);
        });
    }
}
