using System;
using System.Collections.Generic;
using ReactiveUI;
using Studio.MasterServer;
using VALVINOR.Enums;
using VALVINOR.Logic;
using VALVINOR.Master.Enum;
using VALVINOR.Master.Projects;
using VALVINOR.Master.Templates;

namespace Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate
{
	/// <summary>The template dialog with a template-type choice and Local/Registry save places.</summary>
	public class CreateUserTemplateViewModelNew : CreateUserTemplateViewModelBase
	{
		private TemplateType _selectedTemplateType;
		private SavePlaceUserTemplateNew _placeToSave;

		public CreateUserTemplateViewModelNew(IMasterProjects masterProjects, RobotizationProject? project, string? scriptFilePath)
			: base(masterProjects, project, scriptFilePath)
		{
			_selectedTemplateType = project == null ? TemplateType.Script : TemplateType.Project;
		}

		/// <summary>Whether the Studio user is connected to the Master (the registry).</summary>
		public static bool IsConnected => UserConnection.Instance.Status == ConnectionStatus.Connected;

		public TemplateType SelectedTemplateType { get => _selectedTemplateType; set => this.RaiseAndSetIfChanged(ref _selectedTemplateType, value); }

		public IEnumerable<string> TemplateTypes { get; } = typeof(TemplateType).GetDisplayValues();

		public SavePlaceUserTemplateNew PlaceToSave { get => _placeToSave; set => this.RaiseAndSetIfChanged(ref _placeToSave, value); }

		public IEnumerable<string> SavePlaceSource { get; } = typeof(SavePlaceUserTemplateNew).GetDisplayValues();

		protected override bool SaveScript => SelectedTemplateType == TemplateType.Script;

		protected override bool SaveToMaster => PlaceToSave == SavePlaceUserTemplateNew.Registry;
	}
}
