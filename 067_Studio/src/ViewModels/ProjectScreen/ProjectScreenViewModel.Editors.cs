using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Activities.BaseCollections.DataTable.Logic;
using Activities.ML.Models;
using Activities.Strings.Classification;
using ReactiveUI;
using Studio.ViewModels.Editors;
using Studio.ViewModels.Editors.FilterDataTable;
using Studio.ViewModels.MLWizard;
using Studio.ViewModels.ProjectScreen.Tools;
using VALVINOR.Collections;
using VALVINOR.Core;
using VALVINOR.Logic;
using VALVINOR.Master.FormModels;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Value editors of step properties, each in its own window (one per property).</summary>
	public partial class ProjectScreenViewModel
	{
		private ReactiveCommand<EditorCreationArguments, Unit>? _openEditorCommand;

		/// <summary>The properties open in editors (their panels show them as being edited; running waits for them).</summary>
		public ObservableCollection<StepPropertyValue> EditableSPV { get; } = new();

		/// <summary>Shows (and activates) the window of an open editor.</summary>
		public Interaction<IEditorViewModel, Unit> SelectEditorInteraction { get; } = new();

		/// <summary>Opens the editor of the property, or brings forward the one already open for it.</summary>
		public ReactiveCommand<EditorCreationArguments, Unit> OpenEditorCommand => _openEditorCommand ??= ReactiveCommand.CreateFromObservable<EditorCreationArguments, Unit>(arguments =>
		{
			var editor = CreateEditorViewModel(arguments);
			var open = Editors.FirstOrDefault(e => EditorEqualityComparer.Instance.Equals(e, editor));
			if (open == null)
			{
				open = editor;
				Editors.Add(editor);
				EditableSPV.Add(arguments.StepPropertyValue);
				editor.ForceCloseEditorWindowInteraction.RegisterHandler(context =>
				{
					Editors.Remove(editor);
					EditableSPV.Remove(arguments.StepPropertyValue);
					context.SetOutput(Unit.Default);
				});
			}

			return SelectEditorInteraction.Handle(open);
		});

		/// <summary>The editor for the property's type: a table, a table filter, a queue form field, the ML wizard, expression arguments, a dictionary, a classifier, else its expression.</summary>
		public EditorViewModelBase CreateEditorViewModel(EditorCreationArguments arguments)
		{
			var type = arguments.StepPropertyValue.Property?.PropertyInfo?.PropertyType;
			return type switch
			{
				_ when type == typeof(DataTable) || type == typeof(DataTableSettings) => new TableEditorViewModel(arguments),
				_ when type == typeof(FilteringSettings) => new FilterDataTableViewModel(arguments),
				_ when type == typeof(FormFieldModel) => new FormFieldQueueViewModel(arguments),
				_ when type == typeof(TeachMLInputModel) => new TeachMLWizardViewModel(arguments),
				_ when type == typeof(ExpressionArguments) => new ExpressionArgumentsEditorViewModel(arguments),
				_ when type == typeof(Classifier) => new ClassificationEditorHostViewModel(arguments),
				_ when type == typeof(DictionarySettings) => new DictionaryCreatorViewModel(arguments),
				_ => new PropertyEditorScreenViewModel(arguments),
			};
		}
	}
}
