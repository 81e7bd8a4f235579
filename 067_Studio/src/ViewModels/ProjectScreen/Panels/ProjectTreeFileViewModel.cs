using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Studio.MasterServer;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>A file of the project tree (a row of the project tree panel, and a drag source onto a script).</summary>
	public class ProjectTreeFileViewModel : ReactiveObject
	{
		private bool _isVisible = true;

		public ProjectTreeFileViewModel(ProjectTreeViewModel tree, RobotizationProjectFile file)
		{
			File = file;
			FullPath = tree.FullPath(file);
		}

		public RobotizationProjectFile File { get; }

		public string FullPath { get; }

		public string Name => Path.GetFileName(File.Path);

		public bool IsMain => File.IsMain;

		/// <summary>False while the tree's filter text does not match the name.</summary>
		public bool IsVisible
		{
			get => _isVisible;
			set => this.RaiseAndSetIfChanged(ref _isVisible, value);
		}

		public override string ToString() => Name;
	}

	public partial class ProjectTreeViewModel
	{
		private ReadOnlyObservableCollection<ProjectTreeFileViewModel>? _children;

		/// <summary>The tree's rows, one per project file, following Files.</summary>
		public ReadOnlyObservableCollection<ProjectTreeFileViewModel> Children
		{
			get
			{
				if (_children == null)
					Files.ToObservableChangeSet().Transform(file => new ProjectTreeFileViewModel(this, file)).Bind(out _children).Subscribe();
				return _children!;
			}
		}

		/// <summary>The Master project this project is uploaded to on the connected server (kept per server address), null when none.</summary>
		public int? MasterUploadId
		{
			get => Project.GetMasterUploadId(UserConnection.Instance.ServerAddress);
			set
			{
				Project.AddOrUpdateMasterUploadId(UserConnection.Instance.ServerAddress, value);
				Save();
				this.RaisePropertyChanged();
			}
		}
	}
}
