using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Studio.Interactions;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>
	/// An open script: its steps, the selection the step commands act on, undo/redo (snapshots of the step tree taken
	/// after each change) and saving to its file.
	/// </summary>
	public partial class ScriptDocumentViewModel : ReactiveObject
	{
		private static readonly string[] SavedVariableProperties = { nameof(Parameter.Name), nameof(Parameter.Type), nameof(Parameter.DefaultValueExpression), nameof(Parameter.Description), nameof(Parameter.RunnerType) };
		private readonly List<string> _undo = new();
		private readonly List<string> _redo = new();
		private string _filePath;
		private bool _isModified;
		private AbstractStep? _navigatedStep;

		public ScriptDocumentViewModel(Script script, string filePath)
		{
			Script = script;
			_filePath = filePath;
			Script.Path = filePath;
			_undo.Add(StepSerializer.Serialize(Script.Logic.Childs));
			RefreshGoToDependencies();
			// Edits made in the parameters and variables grids change what is saved, not the steps (no undo point).
			Script.Params.ToObservableChangeSet().WhenAnyPropertyChanged(SavedVariableProperties).Select(_ => Unit.Default)
				.Merge(Script.Variables.ToObservableChangeSet().WhenAnyPropertyChanged(SavedVariableProperties).Select(_ => Unit.Default))
				.Subscribe(_ => IsModified = true);

			var hasSelection = this.WhenAnyValue(x => x.EditableSteps.Count).Select(count => count > 0);
			CutOrCopy = ReactiveCommand.CreateFromObservable<bool, Unit>(CutOrCopySelected, hasSelection);
			PasteSteps = ReactiveCommand.CreateFromObservable(PasteFromClipboard);
			Delete = ReactiveCommand.Create(() => Change(DeleteSelected), hasSelection);
			ToggleStepsBreakpoints = ReactiveCommand.Create(() => Change(() =>
			{
				var set = !EditableSteps.Where(s => s.CanHaveBreakPoint).All(s => s.HaveBreakPoint);
				foreach (var step in EditableSteps.Where(s => s.CanHaveBreakPoint))
					step.HaveBreakPoint = set;
			}), hasSelection);
			ToggleStepsEnabled = ReactiveCommand.Create(() => Change(() =>
			{
				var steps = EditableSteps.OfType<ExecutableStep>().ToList();
				var enable = !steps.All(s => s.EnableStatus);
				steps.ForEach(s => s.EnableStatus = enable);
			}), hasSelection);
			WrapSelectedInContainer = ReactiveCommand.CreateFromObservable(() => WrapAndRefresh(typeof(Container)), hasSelection);
			WrapSelectedInTryCatch = ReactiveCommand.CreateFromObservable(() => WrapAndRefresh(typeof(TryCatch)), hasSelection);
			GoToStep = ReactiveCommand.CreateFromObservable(() =>
			{
				var dialog = new GoToStepIndexViewModel(AllSteps().Select(s => s.GlobalIndex).DefaultIfEmpty(0).Max());
				return ConfirmGoToStep.Handle(dialog)
					.Where(confirmed => confirmed && dialog.Index != null)
					.Do(_ => NavigatedStep = AllSteps().FirstOrDefault(s => s.GlobalIndex == dialog.Index))
					.Select(_ => Unit.Default)
					.DefaultIfEmpty(Unit.Default);
			});
			CloseCommand = ReactiveCommand.Create(() => { });
		}

		public Script Script { get; }

		public string FilePath
		{
			get => _filePath;
			private set
			{
				this.RaiseAndSetIfChanged(ref _filePath, value);
				this.RaisePropertyChanged(nameof(Name));
			}
		}

		public string Name => Path.GetFileNameWithoutExtension(FilePath);

		public bool IsModified
		{
			get => _isModified;
			private set => this.RaiseAndSetIfChanged(ref _isModified, value);
		}

		public bool CanUndo => _undo.Count > 1;

		public bool CanRedo => _redo.Count > 0;

		/// <summary>The steps the step commands act on, in script order.</summary>
		public ObservableCollection<AbstractStep> EditableSteps { get; } = new();

		/// <summary>The step the view scrolls to and selects.</summary>
		public AbstractStep? NavigatedStep
		{
			get => _navigatedStep;
			set => this.RaiseAndSetIfChanged(ref _navigatedStep, value);
		}

		/// <summary>Input true cuts, false copies.</summary>
		public ReactiveCommand<bool, Unit> CutOrCopy { get; }

		public ReactiveCommand<Unit, Unit> PasteSteps { get; }

		public ReactiveCommand<Unit, Unit> Delete { get; }

		public ReactiveCommand<Unit, Unit> ToggleStepsBreakpoints { get; }

		public ReactiveCommand<Unit, Unit> ToggleStepsEnabled { get; }

		public ReactiveCommand<Unit, Unit> WrapSelectedInContainer { get; }

		public ReactiveCommand<Unit, Unit> WrapSelectedInTryCatch { get; }

		public ReactiveCommand<Unit, Unit> GoToStep { get; }

		public ReactiveCommand<Unit, Unit> CloseCommand { get; }

		/// <summary>Output: whether the user confirmed the step number typed in the dialog.</summary>
		public Interaction<GoToStepIndexViewModel, bool> ConfirmGoToStep { get; } = new();

		public IEnumerable<AbstractStep> AllSteps() => Flatten(Script.Logic.Childs);

		/// <summary>Runs a change of the step tree and records it for undo.</summary>
		public void Change(Action change)
		{
			change();
			MarkChanged();
		}

		/// <summary>Records the current step tree as an undo point (changes made elsewhere, e.g. property editors).</summary>
		public void MarkChanged()
		{
			_undo.Add(StepSerializer.Serialize(Script.Logic.Childs));
			_redo.Clear();
			IsModified = true;
			RefreshGoToDependencies();
			RaiseUndoState();
		}

		public void Undo()
		{
			if (!CanUndo)
				return;
			_redo.Add(_undo[^1]);
			_undo.RemoveAt(_undo.Count - 1);
			Restore(_undo[^1]);
		}

		public void Redo()
		{
			if (!CanRedo)
				return;
			_undo.Add(_redo[^1]);
			_redo.RemoveAt(_redo.Count - 1);
			Restore(_undo[^1]);
		}

		public void Save() => SaveAs(FilePath);

		public void SaveAs(string filePath)
		{
			Script.Path = filePath;
			if (!string.Equals(filePath, FilePath, StringComparison.OrdinalIgnoreCase))
				Script.Name = Path.GetFileNameWithoutExtension(filePath);
			new FileSaver(filePath).Save(Script);
			FilePath = filePath;
			IsModified = false;
		}

		/// <summary>Inserts steps into parent at index (appended when index is past the end) as one undo point.</summary>
		public void InsertAt(AbstractStep parent, int index, AbstractStep[] steps) =>
			Change(() => parent.Insert(Math.Min(index, parent.Childs.Count), steps));

		private IObservable<Unit> CutOrCopySelected(bool cut)
		{
			var steps = TopSelected();
			var text = StepSerializer.Serialize(steps);
			if (cut)
				Change(() => Script.DeleteSteps(steps.Where(s => s.CanBeDeleted).ToArray(), true));
			return SystemInteractions.SetClipboardData.Handle((StepSerializer.ClipboardFormat, text));
		}

		private IObservable<Unit> PasteFromClipboard() =>
			SystemInteractions.ClipboardContainsData.Handle(StepSerializer.ClipboardFormat)
				.Where(contains => contains)
				.SelectMany(_ => SystemInteractions.GetClipboardData.Handle(StepSerializer.ClipboardFormat))
				.Select(data => StepSerializer.Deserialize((string)data))
				.Do(steps =>
				{
					// After the last selected step, or at the end of the script.
					var anchor = EditableSteps.LastOrDefault();
					var parent = anchor?.Parent ?? Script.Logic;
					InsertAt(parent, anchor == null ? parent.Childs.Count : anchor.Index + 1, steps);
				})
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default);

		private void DeleteSelected()
		{
			Script.DeleteSteps(TopSelected().Where(s => s.CanBeDeleted).ToArray(), true);
			EditableSteps.Clear();
		}

		private IObservable<Unit> WrapAndRefresh(Type activityType)
		{
			var parent = TopSelected().First().Parent;
			Change(() => WrapSelected(activityType));
			return RefreshViewContainers.Handle(new[] { parent });
		}

		/// <summary>Moves the selected siblings (those under the first one's parent) into a new step of the given activity.</summary>
		private void WrapSelected(Type activityType)
		{
			var first = TopSelected().First();
			var parent = first.Parent;
			var steps = TopSelected().Where(s => s.Parent == parent).ToArray();
			var index = first.Index;
			var wrapper = StepFactory.Create(activityType);
			Script.DeleteSteps(steps, true);
			parent.Insert(index, wrapper);
			// TryCatch keeps its body in its first branch, like ScriptBuilder.Do.
			(activityType == typeof(TryCatch) ? wrapper.Childs[0] : wrapper).Add(steps);
		}

		/// <summary>The selection without steps nested in other selected steps, in script order.</summary>
		private AbstractStep[] TopSelected() => EditableSteps
			.Where(s => !EditableSteps.Any(other => other != s && other.IsAncestorOf(s)))
			.OrderBy(s => s.GlobalIndex)
			.ToArray();

		private void Restore(string snapshot)
		{
			var steps = StepSerializer.Deserialize(snapshot, newIds: false);
			EditableSteps.Clear();
			Script.DeleteSteps(Script.Logic.Childs.ToArray(), false);
			Script.Logic.Add(steps, false);
			IsModified = true;
			RefreshGoToDependencies();
			RaiseUndoState();
		}

		private void RaiseUndoState()
		{
			this.RaisePropertyChanged(nameof(CanUndo));
			this.RaisePropertyChanged(nameof(CanRedo));
		}

		private static IEnumerable<AbstractStep> Flatten(IEnumerable<AbstractStep> steps) =>
			steps.SelectMany(s => Flatten(s.Childs).Prepend(s));
	}

	/// <summary>The go-to-step dialog: a step number from 1 to MaxIndex (Index null while the text is not one).</summary>
	public class GoToStepIndexViewModel : ReactiveObject
	{
		private string _indexText = string.Empty;

		public GoToStepIndexViewModel(int maxIndex) => MaxIndex = maxIndex;

		public int MaxIndex { get; }

		public string IndexText
		{
			get => _indexText;
			set
			{
				this.RaiseAndSetIfChanged(ref _indexText, value);
				this.RaisePropertyChanged(nameof(Index));
			}
		}

		public int? Index => int.TryParse(IndexText, out var index) && index >= 1 && index <= MaxIndex ? index : null;
	}
}
