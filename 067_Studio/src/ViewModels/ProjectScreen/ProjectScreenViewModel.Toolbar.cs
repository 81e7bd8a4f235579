using ReactiveUI;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Which tool buttons are pinned to the project toolbar (all at first).</summary>
	public partial class ProjectScreenViewModel
	{
		private bool _isAnalyzeProjectButtonVisible = true;

		public bool IsAnalyzeProjectButtonVisible
		{
			get => _isAnalyzeProjectButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isAnalyzeProjectButtonVisible, value);
		}

		private bool _isCreateUserTemplateButtonVisible = true;

		public bool IsCreateUserTemplateButtonVisible
		{
			get => _isCreateUserTemplateButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isCreateUserTemplateButtonVisible, value);
		}

		private bool _isOpenCatalogButtonVisible = true;

		public bool IsOpenCatalogButtonVisible
		{
			get => _isOpenCatalogButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isOpenCatalogButtonVisible, value);
		}

		private bool _isOpenGitRepositoryButtonVisible = true;

		public bool IsOpenGitRepositoryButtonVisible
		{
			get => _isOpenGitRepositoryButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isOpenGitRepositoryButtonVisible, value);
		}

		private bool _isOpenProjectLogButtonVisible = true;

		public bool IsOpenProjectLogButtonVisible
		{
			get => _isOpenProjectLogButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isOpenProjectLogButtonVisible, value);
		}

		private bool _isProfilerButtonVisible = true;

		public bool IsProfilerButtonVisible
		{
			get => _isProfilerButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isProfilerButtonVisible, value);
		}

		private bool _isRecorderButtonVisible = true;

		public bool IsRecorderButtonVisible
		{
			get => _isRecorderButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isRecorderButtonVisible, value);
		}

		private bool _isRunScrapingMasterButtonVisible = true;

		public bool IsRunScrapingMasterButtonVisible
		{
			get => _isRunScrapingMasterButtonVisible;
			set => this.RaiseAndSetIfChanged(ref _isRunScrapingMasterButtonVisible, value);
		}
	}
}
