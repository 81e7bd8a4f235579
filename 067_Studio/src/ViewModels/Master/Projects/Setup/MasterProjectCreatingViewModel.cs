using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Interactions;

namespace Studio.ViewModels.Master.Projects.Setup
{
	/// <summary>A new Master project made from the local project's archive, under a name and description.</summary>
	public class MasterProjectCreatingViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly MasterProjectSetupViewModel _setup;
		private string _name;
		private string _description = string.Empty;

		public MasterProjectCreatingViewModel(MasterProjectSetupViewModel setup)
		{
			_setup = setup;
			_name = setup.ProjectName;
			Create = ReactiveCommand.CreateFromObservable(() => setup.CreateNewProject(Name, Description).Do(setup.OnProjectChosen).Select(_ => Unit.Default),
				this.WhenAnyValue(x => x.Name).Select(name => !string.IsNullOrWhiteSpace(name)));
			Create.ThrownExceptions.SelectMany(MessageInteractions.MasterProjectUploadError.Handle).Subscribe();
			GoBack = ReactiveCommand.CreateFromObservable(setup.GoBack);
		}

		public string UrlPathSegment => "create";

		public IScreen HostScreen => _setup;

		public string Name
		{
			get => _name;
			set => this.RaiseAndSetIfChanged(ref _name, value);
		}

		public string Description
		{
			get => _description;
			set => this.RaiseAndSetIfChanged(ref _description, value);
		}

		public ReactiveCommand<Unit, Unit> Create { get; }

		public ReactiveCommand<Unit, Unit> GoBack { get; }
	}
}
