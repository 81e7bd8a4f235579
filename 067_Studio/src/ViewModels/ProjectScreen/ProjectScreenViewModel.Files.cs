using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Project;
using Studio.ViewModels.ProjectScreen.Tools;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>File operations of the project tree: rename and delete files, keeping the project and open documents in step.</summary>
	public partial class ProjectScreenViewModel
	{
		public Interaction<CreateVSProjectViewModel, Unit> ShowVSProjectCreationDialogInteraction { get; } = new();

		/// <summary>Opens the dialog that generates a Visual Studio project for a custom activity.</summary>
		public ReactiveCommand<Unit, Unit> CreateVisualStudioProject => _createVisualStudioProject ??= ReactiveCommand.CreateFromObservable(
			() => ShowVSProjectCreationDialogInteraction.Handle(new CreateVSProjectViewModel(_services.SolutionGenerator, ActiveDocument?.Script, Catalog)));

		private ReactiveCommand<Unit, Unit>? _createVisualStudioProject;

		/// <summary>Output: whether the user confirmed the rename.</summary>
		public Interaction<RenameFileViewModel, bool> ShowFileRenameDialog { get; } = new();

		/// <summary>Renames a file of the project (asking for the new name); an open document follows it.</summary>
		public IObservable<Unit> RenameFile(string path)
		{
			var isScript = string.Equals(Path.GetExtension(path), StudioFiles.Extension, StringComparison.OrdinalIgnoreCase);
			var dialog = new RenameFileViewModel(path, isScript);
			return ShowFileRenameDialog.Handle(dialog)
				.Where(confirmed => confirmed)
				.Select(_ =>
				{
					var newPath = dialog.NewFilePath;
					var document = ScriptDocuments.FirstOrDefault(d => string.Equals(d.FilePath, Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase));
					if (ProjectTree != null)
						ProjectTree.RenameFile(path, newPath);
					else
						File.Move(path, newPath);
					if (document != null)
					{
						ScriptDocuments.Remove(document);
						OpenDocument(newPath);
					}

					return Unit.Default;
				})
				.DefaultIfEmpty(Unit.Default);
		}

		/// <summary>Removes a file from the project and deletes it; its document closes.</summary>
		public void DeleteFile(string path)
		{
			var document = ScriptDocuments.FirstOrDefault(d => string.Equals(d.FilePath, Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase));
			if (document != null)
				CloseDocument.Execute(document).Subscribe();
			ProjectTree?.RemoveFile(path);
			File.Delete(path);
		}
	}
}
