/*
 * Code-behind for a setup view that hosts routed child views and two buttons that create or select
 * a project. Bindings and the key handler are created on activation and disposed with it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using CodeContractor;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.Master;
using UI;

namespace Studio.Views.Master
{
	[Feature(CodeContractor.FeatureManagement.Features.MasterProjectsFeature, false)]
public partial class MasterProjectSetupView
	{
		public MasterProjectSetupView()
		{
			InitializeComponent();
			this.WhenActivated(d =>
			{
				// The RoutedViewHost displays whatever view the view model's Router navigates to.
				this.OneWayBind(ViewModel, vm => vm.Router, v => v.RoutedViewHost.Router)
					.DisposeWith(d);

				this
					.BindCommand(ViewModel, vm => vm.CreateProject, v => v.CreateProjectButton)
					.DisposeWith(d);
				this
					.BindCommand(ViewModel, vm => vm.SelectProject, v => v.SelectProjectButton)
					.DisposeWith(d);
				
				// Escape closes the window without running either command, whichever button has
				// focus.
				this.Events()
					.KeyDown
					.Where(args => args.Key == Key.Escape)
					.Subscribe(_ => Close())
					.DisposeWith(d);
			});
		}
	}
}
