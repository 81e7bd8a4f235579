using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Enums;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces;
using UI.Assistive;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Tools
{
	/// <summary>A parameter of the activity the Visual Studio project will hold.</summary>
	public class VSProjectParameterViewModel : ReactiveObject
	{
		private string _name;
		private TypeItem? _type;
		private ParameterOrientation _orientation;

		public VSProjectParameterViewModel(string name, TypeItem? type, ParameterOrientation orientation = ParameterOrientation.In)
		{
			_name = name;
			_type = type;
			_orientation = orientation;
		}

		public string Name { get => _name; set => this.RaiseAndSetIfChanged(ref _name, value); }

		public TypeItem? Type { get => _type; set => this.RaiseAndSetIfChanged(ref _type, value); }

		public ParameterOrientation Orientation { get => _orientation; set => this.RaiseAndSetIfChanged(ref _orientation, value); }
	}

	/// <summary>
	/// Creates a Visual Studio solution with a custom activity (ISolutionGenerator), its parameters starting from the
	/// active script's; CreateTemplateProject yields the .sln path.
	/// </summary>
	public class CreateVSProjectViewModel : ReactiveObject
	{
		private string _folderName;
		private string _activityName;
		private string _projectPath;
		private VSProjectParameterViewModel? _selectedScriptParameter;

		public CreateVSProjectViewModel(ISolutionGenerator generator, Script? script, string directory)
		{
			var name = string.IsNullOrEmpty(script?.Name) ? "CustomActivity" : new string(script.Name.Where(char.IsLetterOrDigit).ToArray());
			_folderName = name;
			_activityName = name;
			_projectPath = directory;
			foreach (var parameter in script?.Params ?? Enumerable.Empty<Parameter>())
				ScriptParameters.Add(new VSProjectParameterViewModel(parameter.Name,
					parameter.Type == null ? null : TypesManager.FindType(parameter.Type) ?? TypesManager.AddUserType(parameter.Type)));

			AddParameter = ReactiveCommand.Create(() => ScriptParameters.Add(new VSProjectParameterViewModel($"Parameter{ScriptParameters.Count + 1}", TypesManager.FindType(typeof(string)) ?? TypesManager.AddUserType(typeof(string)))));
			RemoveSelectedParameter = ReactiveCommand.Create(() => { ScriptParameters.Remove(SelectedScriptParameter!); },
				this.WhenAnyValue(x => x.SelectedScriptParameter).Select(p => p != null));
			RemoveAllParameters = ReactiveCommand.Create(ScriptParameters.Clear);
			BrowseFilePath = ReactiveCommand.CreateFromObservable(() => ShowSingleFileSelectionDialogInteraction.Handle(Unit.Default)
				.Where(path => !string.IsNullOrEmpty(path))
				.Do(path =>
				{
					ProjectPath = Path.GetDirectoryName(path)!;
					FolderName = Path.GetFileNameWithoutExtension(path);
				})
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default));
			CreateTemplateProject = ReactiveCommand.Create(
				() => generator.Generate(Path.Combine(ProjectPath, FolderName), ActivityName,
					ScriptParameters.Where(p => p.Type?.Type != null).Select(p => new ActivityParameter(p.Name, p.Type!.Type!, p.Orientation))),
				this.WhenAnyValue(x => x.ActivityName, x => x.FolderName, x => x.ProjectPath,
					(activity, folder, path) => IsIdentifier(activity) && !string.IsNullOrWhiteSpace(folder) && Directory.Exists(path)));
		}

		public string FolderName { get => _folderName; set => this.RaiseAndSetIfChanged(ref _folderName, value); }

		public string ActivityName { get => _activityName; set => this.RaiseAndSetIfChanged(ref _activityName, value); }

		public string ProjectPath { get => _projectPath; set => this.RaiseAndSetIfChanged(ref _projectPath, value); }

		public ObservableCollection<VSProjectParameterViewModel> ScriptParameters { get; } = new();

		public VSProjectParameterViewModel? SelectedScriptParameter
		{
			get => _selectedScriptParameter;
			set => this.RaiseAndSetIfChanged(ref _selectedScriptParameter, value);
		}

		public ObservableCollection<TypeItem> AllTypes => TypesManager.Items;

		public IReadOnlyList<ParameterOrientation> ParameterOrientations { get; } = Enum.GetValues<ParameterOrientation>();

		public ReactiveCommand<Unit, Unit> AddParameter { get; }

		public ReactiveCommand<Unit, Unit> RemoveSelectedParameter { get; }

		public ReactiveCommand<Unit, Unit> RemoveAllParameters { get; }

		public ReactiveCommand<Unit, Unit> BrowseFilePath { get; }

		public ReactiveCommand<Unit, string> CreateTemplateProject { get; }

		/// <summary>Output: the path chosen in the save dialog, null when cancelled.</summary>
		public Interaction<Unit, string> ShowSingleFileSelectionDialogInteraction { get; } = new();

		private static bool IsIdentifier(string name) =>
			!string.IsNullOrEmpty(name) && (char.IsLetter(name[0]) || name[0] == '_') && name.All(c => char.IsLetterOrDigit(c) || c == '_');
	}
}
