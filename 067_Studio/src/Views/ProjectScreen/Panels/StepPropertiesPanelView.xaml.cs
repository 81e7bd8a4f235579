/*
 * Keeps the step properties panel in step with the view model's current step while the view is
 * active. Step changes are throttled and shared, then fed both to the step view host and to a
 * scroll reset that only runs while the properties content is shown.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VALVINOR.Logic;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using UI;

namespace Studio.Views.ProjectScreen.Panels
{
	/// <summary>
	/// Interaction logic for StepPropertiesPanelView.xaml
	/// </summary>
	public partial class StepPropertiesPanelView
	{
		private static readonly TimeSpan _stepObservableThrottle = TimeSpan.FromMilliseconds(200);

		public StepPropertiesPanelView()
		{
			InitializeComponent();

#pragma warning disable CA1506
			this.WhenActivated(d =>
			{
				this.OneWayBind(ViewModel,
						vm => vm.IsContextDisabled,
						v => v.ToggleableViewHostContent.IsSecondaryContentActive)
					.DisposeWith(d);

				// Replay(1).RefCount() shares one throttled subscription between the scroll logic
				// and the binding below, and replays the latest step to each new inner
				// subscription that Switch makes.
				var currentStepObservable = this
					.WhenAnyValue(x => x.ViewModel!.Step)
					.Throttle(_stepObservableThrottle, RxApp.MainThreadScheduler)
					.Replay(1)
					.RefCount();

				// While secondary content is active the stream switches to Never, so step changes
				// do not scroll; Skip(1) drops only the first step emitted in this activation.
				this.WhenAnyValue(v => v.ToggleableViewHostContent.IsSecondaryContentActive)
					.Where(propertiesHidden => !propertiesHidden)
					.Select(_ => currentStepObservable.WhereNotNull())
					.Merge(this.WhenAnyValue(v => v.ToggleableViewHostContent.IsSecondaryContentActive)
						.Where(propertiesHidden => propertiesHidden)
						.Select(_ => Observable.Never<AbstractStep?>()))
					.Switch()
					.Skip(1) // Чтобы не скроллить при открытии панели
					.Subscribe(_ => PropertiesScrollViewer.ScrollToTop())
					.DisposeWith(d);

				currentStepObservable
					.BindTo(this, v => v.StepViewHost.ViewModel)
					.DisposeWith(d);
			});
#pragma warning restore CA1506
		}
	}
}
