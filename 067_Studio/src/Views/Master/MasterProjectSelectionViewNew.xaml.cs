/*
 * Code-behind for a project-selection view that connects its controls to the view model once the
 * view is activated. It shows a busy panel while projects load, binds filter text, list contents
 * and selection, and wires the confirm, create and cancel buttons to the host window.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CodeContractor;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.Master;
using UI;

namespace Studio.Views.Master;

[Feature(CodeContractor.FeatureManagement.Features.MasterProjectsFeature, true)]
public partial class MasterProjectSelectionViewNew
{
	public MasterProjectSelectionViewNew()
	{
		InitializeComponent();
		// Each subscription is added to d, so all of them are disposed when the view deactivates,
		// and none outlive it.
		this.WhenActivated(d =>
		{
			// WhenAnyObservable resubscribes if ViewModel is replaced, so the busy panel follows
			// whichever LoadProjects command is current and is collapsed once it stops running.
			this
				.WhenAnyObservable(v => v.ViewModel.LoadProjects.IsExecuting)
				.Select(isExecuting => isExecuting ? Visibility.Visible : Visibility.Collapsed)
				.BindTo(this, v => v.BusyStackPanel.Visibility)
				.DisposeWith(d);

			this.Bind(ViewModel, vm => vm.FilterText, v => v.FilterTextBox.Text)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.HasProjects, v => v.ListView.Visibility)
				.DisposeWith(d);

			this.OneWayBind(ViewModel, vm => vm.FilteredProjects, v => v.ListView.ItemsSource)
				.DisposeWith(d);

			this.Bind(ViewModel, vm => vm.SelectedProject, v => v.ListView.SelectedItem)
				.DisposeWith(d);

			this
				.BindCommand(ViewModel, vm => vm.Confirm, v => v.ConfirmButton)
				.DisposeWith(d);

			this
				.BindCommand(ViewModel, vm => vm.GoCreateProjectCommand, v => v.CreateNewProjectButton)
				.DisposeWith(d);

			// Each value the Confirm command produces sets the host window's DialogResult to true,
			// ending the dialog with a positive result.
			this
				.WhenAnyObservable(v => v.ViewModel.Confirm)
				.Subscribe(_ => this.GetWindow().DialogResult = true)
				.DisposeWith(d);

			CancelButton
				.Events()
				.Click
				.Subscribe(args =>
				{
					// Closing directly leaves DialogResult unset; marking the event handled stops
					// the click from bubbling further.
					this.GetWindow().Close();
					args.Handled = true;
				})
				.DisposeWith(d);
		});
	}
}
