using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ObsaNex.Nuget;
using ReactiveUI;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Tools.DependencyManager
{
	/// <summary>
	/// Restores the packages a project depends on that are not in the local cache: downloads each missing NuGet one from
	/// the feed, then loads the project's dependencies (fetching the Master's ones). LoadingMessage tells what is going on.
	/// </summary>
	public class RestorePackageViewModel : ReactiveObject
	{
		private readonly INugetService _nugetService;
		private readonly ILocalDependencyService _localDependencyService;
		private RobotizationProject? _project;
		private string _loadingMessage = string.Empty;

		public RestorePackageViewModel(INugetService nugetService, ILocalDependencyService localDependencyService)
		{
			_nugetService = nugetService;
			_localDependencyService = localDependencyService;
			LoadCommand = ReactiveCommand.CreateFromTask(RestoreAsync);
			LoadCommand.ThrownExceptions.Subscribe(ex => LoadingMessage = ex.Message);
			CloseCommand = ReactiveCommand.CreateFromObservable(() => CloseWindowInteraction.Handle(Unit.Default), LoadCommand.IsExecuting.Select(busy => !busy));
		}

		public string LoadingMessage
		{
			get => _loadingMessage;
			set => this.RaiseAndSetIfChanged(ref _loadingMessage, value);
		}

		public ReactiveCommand<Unit, Unit> LoadCommand { get; }

		public ReactiveCommand<Unit, Unit> CloseCommand { get; }

		public Interaction<Unit, Unit> CloseWindowInteraction { get; } = new();

		public void SetRobotizationProject(RobotizationProject project) => _project = project;

		private async Task RestoreAsync()
		{
			if (_project == null)
				return;

			LoadingMessage = LocalizationUI.UIElements.RestorePackageWindow_Loading_Message;
			foreach (var dependency in _project.Dependencies.Where(d => string.IsNullOrEmpty(d.MasterUrl) && !_localDependencyService.CheckLocalCache(d)))
				await _nugetService.DownloadAndSavePackageAsync(dependency.Id, dependency.Version);

			await _localDependencyService.DownloadAndInitializationFromProjectAsync(_project.FilePath);
			LoadingMessage = string.Empty;
			await CloseWindowInteraction.Handle(Unit.Default);
		}
	}
}
