using System.Reactive;
using System.Reactive.Linq;
using CodeContractor.FeatureManagement;
using ReactiveUI;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Saving the project (or the active script) as a user template, and the dialogs the project screen shows for other tools.</summary>
	public partial class ProjectScreenViewModel
	{
		private ReactiveCommand<Unit, Unit>? _saveAsTemplateCommand;

		/// <summary>Output: whether the template was created.</summary>
		public Interaction<ICreateUserTemplateViewModel, bool> ShowCreateUserTemplateDialog { get; } = new();

		/// <summary>Restores the packages (dependencies) of the project.</summary>
		public Interaction<ProjectTreeViewModel, Unit> ShowRestorePackageDialog { get; } = new();

		/// <summary>Output: the dialog's result (true: OK).</summary>
		public Interaction<ExpressionArgumentsEditorViewModel, bool?> ShowExpressionArgumentsEditor { get; } = new();

		/// <summary>Changes are saved first (the template is made from the files); the dialog of the EnableCreateUserTemplateNewUI flag is used when it is on.</summary>
		public ReactiveCommand<Unit, Unit> SaveAsTemplateCommand => _saveAsTemplateCommand ??= ReactiveCommand.CreateFromObservable(() =>
			SaveOrDiscardChanges.Execute()
				.Where(goOn => goOn)
				.SelectMany(_ =>
				{
					var project = ProjectTree?.Project;
					var script = project == null ? ActiveDocument?.FilePath : null;
					ICreateUserTemplateViewModel dialog = RpaFeatureManager.Default.IsEnabled(Features.EnableCreateUserTemplateNewUI)
						? new CreateUserTemplateViewModelNew(_services.MasterProjects, project, script)
						: new CreateUserTemplateViewModel(_services.MasterProjects, project, script);
					return ShowCreateUserTemplateDialog.Handle(dialog);
				})
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default));
	}
}
