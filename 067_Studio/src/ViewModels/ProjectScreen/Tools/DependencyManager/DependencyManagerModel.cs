using System.Collections.Generic;
using ReactiveUI;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager
{
	/// <summary>A package of the Master's dependency storage, with the version the project uses (empty when none).</summary>
	public class DependencyManagerModel : ReactiveObject
	{
		private string _currentVersion = string.Empty;

		public string Name { get; set; } = string.Empty;

		public string? Description { get; set; }

		public string? Author { get; set; }

		public string? Company { get; set; }

		public List<string> Versions { get; set; } = new();

		public string CurrentVersion
		{
			get => _currentVersion;
			set => this.RaiseAndSetIfChanged(ref _currentVersion, value);
		}
	}
}
