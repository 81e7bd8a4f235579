using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ReactiveUI;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>An open project: its file, name and scripts (paths relative to the project folder).</summary>
	public partial class ProjectTreeViewModel : ReactiveObject
	{
		private string _name;

		public ProjectTreeViewModel(RobotizationProject project)
		{
			Project = project;
			_name = project.Name;
			Refresh();
		}

		public RobotizationProject Project { get; }

		public string Name
		{
			get => _name;
			private set => this.RaiseAndSetIfChanged(ref _name, value);
		}

		/// <summary>Every change is saved at once, so the project never has unsaved changes.</summary>
		public bool IsDirty => false;

		public string Directory => Path.GetDirectoryName(Project.FilePath)!;

		public ObservableCollection<RobotizationProjectFile> Files { get; } = new();

		public string FullPath(RobotizationProjectFile file) => Path.GetFullPath(Path.Combine(Directory, file.Path));

		public string? MainScriptPath => Project.Files.FirstOrDefault(f => f.IsMain) is { } main ? FullPath(main) : null;

		public void AddFile(string path)
		{
			Project.AddFile(path);
			Save();
		}

		public void RemoveFile(string path)
		{
			Project.RemoveFile(Path.GetRelativePath(Directory, path));
			Save();
		}

		public void RenameFile(string oldPath, string newPath)
		{
			File.Move(oldPath, newPath);
			Project.RenameFile(Path.GetRelativePath(Directory, oldPath), Path.GetRelativePath(Directory, newPath));
			Save();
		}

		public void SetMainScript(string path)
		{
			Project.SetMainScript(Path.GetRelativePath(Directory, path));
			Save();
		}

		public void Save()
		{
			Project.Save();
			Refresh();
		}

		private void Refresh()
		{
			Name = Project.Name;
			Files.Clear();
			foreach (var file in Project.Files)
				Files.Add(file);
		}
	}
}
