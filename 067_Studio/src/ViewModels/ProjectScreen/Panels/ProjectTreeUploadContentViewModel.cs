using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Studio.ViewModels.Master;
using VALVINOR.Master.Projects;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>Why the new version cannot be uploaded.</summary>
	public enum InvalidUploadReason
	{
		/// <summary>Not 3 to 5 dot-separated numbers.</summary>
		InvalidVersionFormat,

		/// <summary>Not above the Master project's current version.</summary>
		LowProjectVersionThanCurrent,

		/// <summary>Below the local project's own version.</summary>
		LowProjectVersionThanMinimum
	}

	/// <summary>
	/// Uploads the project as a new version of the Master project it is bound to (shown with its current version),
	/// with a description and whether the version becomes the current one; rebinds or unbinds the project.
	/// </summary>
	public class ProjectTreeUploadContentViewModel : ReactiveObject, IRoutableViewModel
	{
		private static readonly Regex VersionFormat = new(@"^\d+(\.\d+){2,4}$");
		private readonly ProjectTreeMainContentViewModel _main;
		private readonly ObservableAsPropertyHelper<InvalidUploadReason?> _invalidUploadReason;
		private IProjectInfo? _target;
		private string _newProjectVersionText = string.Empty;
		private string _newProjectDescriptionText = string.Empty;
		private bool _newProjectIsActual = true;

		public ProjectTreeUploadContentViewModel(ProjectTreeMainContentViewModel main)
		{
			_main = main;
			GetProjectInfo = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(LoadTargetAsync)
				.TakeUntil(CancelGetInfo!));
			CancelGetInfo = ReactiveCommand.Create(() => { }, GetProjectInfo.IsExecuting);
			GetProjectInfo.ThrownExceptions.Subscribe(ex => Interactions.MessageInteractions.MasterProjectGetInfoError.Handle(ex).Subscribe());

			_invalidUploadReason = this.WhenAnyValue(x => x.NewProjectVersionText, x => x.TargetProjectVersion, Validate)
				.ToProperty(this, x => x.InvalidUploadReason);
			var canUpload = this.WhenAnyValue(x => x.InvalidUploadReason, x => x.TargetProjectId, (reason, id) => reason == null && id != null);
			UploadProject = ReactiveCommand.CreateFromObservable(() => Observable.StartAsync(UploadAsync).TakeUntil(CancelUpload!)
				.SelectMany(_ => ProjectUploadedToMasterSuccessfullyInteraction.Handle(Unit.Default))
				.SelectMany(_ => GetProjectInfo.Execute()), canUpload);
			CancelUpload = ReactiveCommand.Create(() => { }, UploadProject.IsExecuting);
			UploadProject.ThrownExceptions.Subscribe(ex => Interactions.MessageInteractions.MasterProjectUploadError.Handle(ex).Subscribe());

			GoBack = ReactiveCommand.CreateFromObservable(() => main.CloseUploadProjectExpanderInteraction.Handle(Unit.Default));
			RebindProjecCommand = ReactiveCommand.CreateFromObservable(() => ShowMasterProjectSetupWindowInteraction.Handle(main.CreateProjectSetup())
				.Where(bound => bound)
				.SelectMany(_ => GetProjectInfo.Execute()));
			UnbindProjecCommand = ReactiveCommand.CreateFromObservable(() =>
			{
				main.ProjectTree.MasterUploadId = null;
				return main.MasterControlRouter.NavigateAndReset.Execute(new ProjectTreeMasterProjectCreatingViewModel(main)).Select(_ => Unit.Default);
			});
			foreach (var command in new IHandleObservableErrors[] { GoBack, RebindProjecCommand, UnbindProjecCommand })
				command.ThrownExceptions.SelectMany(Interactions.MessageInteractions.Error.Handle).Subscribe();
		}

		public string UrlPathSegment => "upload";

		public IScreen HostScreen => _main.HostScreen;

		public int? TargetProjectId => _target?.Id;

		public string? TargetProjectName => _target?.Name;

		/// <summary>The Master project's active version.</summary>
		public Version? TargetProjectVersion => ActiveVersion?.Version;

		public DateTime? TargetProjectCreatedOn => ActiveVersion?.CreatedOn;

		public string NewProjectVersionText
		{
			get => _newProjectVersionText;
			set => this.RaiseAndSetIfChanged(ref _newProjectVersionText, value);
		}

		public string NewProjectDescriptionText
		{
			get => _newProjectDescriptionText;
			set => this.RaiseAndSetIfChanged(ref _newProjectDescriptionText, value);
		}

		public bool NewProjectIsActual
		{
			get => _newProjectIsActual;
			set => this.RaiseAndSetIfChanged(ref _newProjectIsActual, value);
		}

		public InvalidUploadReason? InvalidUploadReason => _invalidUploadReason.Value;

		public ReactiveCommand<Unit, Unit> GetProjectInfo { get; }

		public ReactiveCommand<Unit, Unit> CancelGetInfo { get; }

		public ReactiveCommand<Unit, Unit> UploadProject { get; }

		public ReactiveCommand<Unit, Unit> CancelUpload { get; }

		public ReactiveCommand<Unit, Unit> GoBack { get; }

		public ReactiveCommand<Unit, Unit> RebindProjecCommand { get; }

		public ReactiveCommand<Unit, Unit> UnbindProjecCommand { get; }

		public Interaction<Unit, Unit> ProjectUploadedToMasterSuccessfullyInteraction { get; } = new();

		/// <summary>Output: whether the project was bound to another Master project.</summary>
		public Interaction<MasterProjectSetupViewModel, bool> ShowMasterProjectSetupWindowInteraction { get; } = new();

		private IProjectVersionInfo? ActiveVersion => _target?.ProjectVersions.FirstOrDefault(v => v.Id == _target.ActiveVersionId);

		private InvalidUploadReason? Validate(string text, Version? current)
		{
			if (!VersionFormat.IsMatch(text ?? string.Empty) || !Version.TryParse(string.Join('.', text!.Split('.').Take(4)), out var version))
				return Panels.InvalidUploadReason.InvalidVersionFormat;
			if (_main.ProjectTree.Project.Version is { } minimum && version < minimum)
				return Panels.InvalidUploadReason.LowProjectVersionThanMinimum;
			if (current != null && version <= current)
				return Panels.InvalidUploadReason.LowProjectVersionThanCurrent;
			return null;
		}

		private async Task LoadTargetAsync(CancellationToken token)
		{
			_target = _main.ProjectTree.MasterUploadId is { } id ? await _main.MasterConnection.GetProjectAsync(id, token) : null;
			this.RaisePropertyChanged(nameof(TargetProjectId));
			this.RaisePropertyChanged(nameof(TargetProjectName));
			this.RaisePropertyChanged(nameof(TargetProjectVersion));
			this.RaisePropertyChanged(nameof(TargetProjectCreatedOn));
		}

		/// <summary>The project folder, zipped, goes up as the new version; the local project takes that version.</summary>
		private async Task UploadAsync(CancellationToken token)
		{
			var archive = _main.PackProject();
			try
			{
				await _main.MasterConnection.UploadProjectAsync(TargetProjectId!.Value, NewProjectVersionText, _main.EntryPoint, archive,
					NewProjectDescriptionText, NewProjectIsActual.ToString(), token);
			}
			finally
			{
				File.Delete(archive);
			}

			_main.ProjectTree.Project.Version = Version.Parse(string.Join('.', NewProjectVersionText.Split('.').Take(4)));
			_main.ProjectTree.Save();
		}
	}
}
