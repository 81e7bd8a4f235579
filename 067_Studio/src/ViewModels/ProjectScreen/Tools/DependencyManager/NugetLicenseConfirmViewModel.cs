using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Services.Models;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager
{
	/// <summary>Lists the licences to accept; IsConfirmed tells, once the window is closed, whether they were.</summary>
	public class NugetLicenseConfirmViewModel : ReactiveObject
	{
		public NugetLicenseConfirmViewModel()
		{
			AcceptCommand = ReactiveCommand.CreateFromObservable(() => Close(true));
			DeclineCommand = ReactiveCommand.CreateFromObservable(() => Close(false));
		}

		public List<NugetLicenseConfirmModel> LicenseConfirmModels { get; set; } = new();

		public bool IsConfirmed { get; private set; }

		public ReactiveCommand<Unit, Unit> AcceptCommand { get; }

		public ReactiveCommand<Unit, Unit> DeclineCommand { get; }

		public Interaction<Unit, Unit> CloseWindowInteraction { get; } = new();

		private IObservable<Unit> Close(bool confirmed)
		{
			IsConfirmed = confirmed;
			return CloseWindowInteraction.Handle(Unit.Default);
		}
	}
}
