using System;
using System.Collections.Generic;
using ReactiveUI;
using VALVINOR.Enums;
using VALVINOR.Logic;
using VALVINOR.Master.Projects;

namespace Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate
{
	/// <summary>The template dialog with a script/project check box and Local/Master save places.</summary>
	public class CreateUserTemplateViewModel : CreateUserTemplateViewModelBase
	{
		private bool _isScriptTemplate;
		private SavePlaceUserTemplate _placeToSave;

		public CreateUserTemplateViewModel(IMasterProjects masterProjects, RobotizationProject? project, string? scriptFilePath)
			: base(masterProjects, project, scriptFilePath)
		{
			_isScriptTemplate = project == null;
		}

		public bool IsScriptTemplate { get => _isScriptTemplate; set => this.RaiseAndSetIfChanged(ref _isScriptTemplate, value); }

		public SavePlaceUserTemplate PlaceToSave { get => _placeToSave; set => this.RaiseAndSetIfChanged(ref _placeToSave, value); }

		public IEnumerable<string> SavePlaceSource { get; } = typeof(SavePlaceUserTemplate).GetDisplayValues();

		protected override bool SaveScript => IsScriptTemplate;

		protected override bool SaveToMaster => PlaceToSave == SavePlaceUserTemplate.Master;
	}
}
