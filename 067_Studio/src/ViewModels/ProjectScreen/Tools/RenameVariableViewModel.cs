using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Project.Commands;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Tools
{
	/// <summary>
	/// Renames a script variable or parameter and every use of it in the script's expressions (the expression being
	/// edited, if any, is left to its editor). Find counts the uses; a new name must be a free identifier.
	/// </summary>
	public class RenameVariableViewModel : ReactiveObject
	{
		private readonly VariableSearchService _searchService;
		private readonly ScriptDocumentViewModel _document;
		private readonly Context? _context;
		private readonly StepPropertyValue? _editedValue;
		private string _newEntityName;
		private int _referenceCount;

		public RenameVariableViewModel(VariableSearchService searchService, ScriptDocumentViewModel document, Context? context,
			StepPropertyValue? editedValue, string nameOfEntityToRename)
		{
			_searchService = searchService;
			_document = document;
			_context = context;
			_editedValue = editedValue;
			NameOfEntityToRename = nameOfEntityToRename;
			_newEntityName = nameOfEntityToRename;

			Find = ReactiveCommand.Create(() => ReferenceCount = _document.AllSteps().SelectMany(s => s.PropertyValues)
				.Sum(p => _searchService.CountInText(p.Expression, NameOfEntityToRename)));
			Replace = ReactiveCommand.Create(Rename, this.WhenAnyValue(x => x.NewEntityName, x => x.Unique,
				(name, unique) => unique && IsIdentifier(name) && name != NameOfEntityToRename));
		}

		public string NameOfEntityToRename { get; }

		public string NewEntityName
		{
			get => _newEntityName;
			set
			{
				this.RaiseAndSetIfChanged(ref _newEntityName, value);
				this.RaisePropertyChanged(nameof(Unique));
			}
		}

		public int ReferenceCount
		{
			get => _referenceCount;
			private set => this.RaiseAndSetIfChanged(ref _referenceCount, value);
		}

		/// <summary>No other variable, parameter or context variable has the new name.</summary>
		public bool Unique => NewEntityName == NameOfEntityToRename || !ExistingNames().Contains(NewEntityName);

		/// <summary>Only the script's own variables and parameters can be renamed.</summary>
		public bool CanRename => _document.Script.Variables.Any(v => v.Name == NameOfEntityToRename)
		                         || _document.Script.Params.Any(p => p.Name == NameOfEntityToRename);

		public ReactiveCommand<Unit, int> Find { get; }

		public ReactiveCommand<Unit, Unit> Replace { get; }

		private void Rename() => _document.Change(() =>
		{
			foreach (var variable in _document.Script.Variables.Where(v => v.Name == NameOfEntityToRename))
				variable.Name = NewEntityName;
			foreach (var parameter in _document.Script.Params.Where(p => p.Name == NameOfEntityToRename))
				parameter.Name = NewEntityName;
			foreach (var value in _searchService.Find(_document.AllSteps(), NameOfEntityToRename).Where(v => v != _editedValue))
				value.SetExpression(_searchService.ReplaceInText(value.Expression, NameOfEntityToRename, NewEntityName), true);
		});

		private System.Collections.Generic.IEnumerable<string> ExistingNames() =>
			_document.Script.Variables.Select(v => v.Name)
				.Concat(_document.Script.Params.Select(p => p.Name))
				.Concat(_context?.Select(v => v.Name) ?? Enumerable.Empty<string>());

		private static bool IsIdentifier(string name) =>
			!string.IsNullOrEmpty(name) && (char.IsLetter(name[0]) || name[0] == '_') && name.All(c => char.IsLetterOrDigit(c) || c == '_');
	}
}
