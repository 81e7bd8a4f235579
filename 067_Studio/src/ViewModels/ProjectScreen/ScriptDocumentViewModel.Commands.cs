using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Studio.Assistive;
using Studio.Interactions;
using Studio.ViewModels.Creation;
using UI.ViewModels.GoTo;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using VALVINOR.Logic;
using VALVINOR.Logic.Params;
using VALVINOR.Logic.Savers;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>
	/// The step context menu's commands, hover picking, go-to arrows and the helpers the script view and the editors use
	/// (walking the script, the variables a step sees).
	/// </summary>
	public partial class ScriptDocumentViewModel : IFileCreationHostInteractible
	{
		private readonly ObservableCollection<AbstractStep> _lastItemsBeingDragDropped = new();
		private readonly ObservableCollection<GoToDependencyViewModel> _goToDependencies = new();
		private ReadOnlyObservableCollection<AbstractStep>? _lastItemsBeingDragDroppedView;
		private ReadOnlyObservableCollection<GoToDependencyViewModel>? _goToDependenciesView;
		private bool _isTrackingHover;

		/// <summary>Creates the dialog that makes a new script (MoveSelectedToNewScript); set by the project screen.</summary>
		public Func<FileCreationHostViewModel>? CreateScriptCreationHost { get; set; }

		public Interaction<FileCreationHostViewModel, bool> ShowFileCreationDialogInteraction { get; } = new();

		/// <summary>Asks the view to refresh the items of these steps' containers.</summary>
		public Interaction<AbstractStep[], Unit> RefreshViewContainers { get; } = new();

		public ScriptWalker ScriptWalker => new(Script);

		public ContextManager ContextManager => new(Script);

		/// <summary>A click picks the hovered step (PropagateHoveredStepCommand) instead of selecting it.</summary>
		public bool IsTrackingHover
		{
			get => _isTrackingHover;
			set => this.RaiseAndSetIfChanged(ref _isTrackingHover, value);
		}

		public bool CanExpandAllSteps => true;

		/// <summary>The steps of the last drop (the tree marks them).</summary>
		public ReadOnlyObservableCollection<AbstractStep> LastItemsBeingDragDropped => _lastItemsBeingDragDroppedView ??= new(_lastItemsBeingDragDropped);

		/// <summary>Where the go-to steps of the script jump to (the tree draws the arrows).</summary>
		public ReadOnlyObservableCollection<GoToDependencyViewModel> GoToDependencies => _goToDependenciesView ??= new(_goToDependencies);

		public ReactiveCommand<Unit, Unit> StartTrackingHoveredStepCommand => _startTrackingHoveredStep ??= ReactiveCommand.Create(() => { IsTrackingHover = true; });

		public ReactiveCommand<Unit, Unit> CancelTrackingHoveredStepCommand => _cancelTrackingHoveredStep ??= ReactiveCommand.Create(() => { IsTrackingHover = false; });

		/// <summary>Output: the picked step (hover picking ends).</summary>
		public ReactiveCommand<ExecutableStep, ExecutableStep> PropagateHoveredStepCommand => _propagateHoveredStep ??= ReactiveCommand.Create<ExecutableStep, ExecutableStep>(step =>
		{
			IsTrackingHover = false;
			return step;
		});

		/// <summary>Output: the selected step the project screen runs from.</summary>
		public ReactiveCommand<Unit, ExecutableStep> ChangeCurrentStep => _changeCurrentStep ??= ReactiveCommand.Create(
			() => EditableSteps.OfType<ExecutableStep>().First(),
			this.WhenAnyValue(x => x.EditableSteps.Count).Select(count => count == 1 && EditableSteps[0] is ExecutableStep));

		/// <summary>Output: the file of the selected script call, which the project screen opens.</summary>
		public ReactiveCommand<Unit, string> OpenScriptInNewTab => _openScriptInNewTab ??= ReactiveCommand.Create(
			() => CalledScriptPath(EditableSteps.OfType<ExecutableStep>().First())!,
			this.WhenAnyValue(x => x.EditableSteps.Count).Select(count => count == 1 && EditableSteps[0] is ExecutableStep step && CalledScriptPath(step) != null));

		/// <summary>Copies the selected step's id (the parameter is not used).</summary>
		public ReactiveCommand<bool, Unit> CopyUID => _copyUid ??= ReactiveCommand.CreateFromObservable<bool, Unit>(
			_ => SystemInteractions.SetClipboardData.Handle((System.Windows.DataFormats.UnicodeText, EditableSteps[0].Id)),
			this.WhenAnyValue(x => x.EditableSteps.Count).Select(count => count == 1));

		public ReactiveCommand<Unit, Unit> GoToKnowledgeBase => _goToKnowledgeBase ??= ReactiveCommand.Create(
			() => KnowledgeBaseManager.OpenActivityPage(EditableSteps.OfType<ExecutableStep>().First().ActivityType),
			this.WhenAnyValue(x => x.EditableSteps.Count).Select(count => count == 1 && EditableSteps[0] is ExecutableStep));

		/// <summary>The selected steps go into a new script (created through the dialog), called in their place.</summary>
		public ReactiveCommand<Unit, Unit> MoveSelectedToNewScript => _moveSelectedToNewScript ??= ReactiveCommand.CreateFromObservable(() =>
		{
			var host = CreateScriptCreationHost!();
			return ShowFileCreationDialogInteraction.Handle(host)
				.Where(created => created && File.Exists(host.CreatedFilePath))
				.Do(_ => Change(() => MoveToScript(TopSelected(), host.CreatedFilePath!, host.DirectoryPath)))
				.Select(_ => Unit.Default)
				.DefaultIfEmpty(Unit.Default);
		}, this.WhenAnyValue(x => x.EditableSteps.Count).Select(count => count > 0 && CreateScriptCreationHost != null));

		private ReactiveCommand<Unit, Unit>? _startTrackingHoveredStep;
		private ReactiveCommand<Unit, Unit>? _cancelTrackingHoveredStep;
		private ReactiveCommand<ExecutableStep, ExecutableStep>? _propagateHoveredStep;
		private int _fileSavingBlocks;
		private ReactiveCommand<Unit, ExecutableStep>? _changeCurrentStep;
		private ReactiveCommand<Unit, string>? _openScriptInNewTab;
		private ReactiveCommand<bool, Unit>? _copyUid;
		private ReactiveCommand<Unit, Unit>? _goToKnowledgeBase;
		private ReactiveCommand<Unit, Unit>? _moveSelectedToNewScript;

		/// <summary>While a block is held (a value being converted), saving leaves this document for later.</summary>
		public bool IsFileSavingBlocked => _fileSavingBlocks > 0;

		public IDisposable BlockFileSaving()
		{
			Interlocked.Increment(ref _fileSavingBlocks);
			return Disposable.Create(() => Interlocked.Decrement(ref _fileSavingBlocks));
		}

		public void ToggleBreakpoint(AbstractStep step) => Change(() => step.HaveBreakPoint = !step.HaveBreakPoint);

		/// <summary>Inserts steps after the given one (at the end of the script without one) as one undo point.</summary>
		public void InsertAt(AbstractStep? after, IEnumerable<AbstractStep> steps)
		{
			var parent = after?.Parent ?? Script.Logic;
			InsertAt(parent, after == null ? parent.Childs.Count : after.Index + 1, steps.ToArray());
		}

		/// <summary>The breakpoint marks are redrawn from the steps.</summary>
		public void PopulateBreakpointMargin()
		{
			foreach (var step in AllSteps().Where(s => s.HaveBreakPoint))
				step.RaiseRepresentationChanged();
		}

		/// <summary>
		/// A new step's empty inputs take the script's variable or parameter of the input's type, when there is exactly one.
		/// </summary>
		public Task AutoCompletePropertyValuesAsync(AbstractStep step)
		{
			var variables = Script.Params.Cast<Variable>().Concat(Script.Variables).ToList();
			foreach (var value in step.PropertyValues.Where(v => v.Property is { IsIn: true } && string.IsNullOrEmpty(v.Expression)))
			{
				var type = value.Property!.PropertyInfo.PropertyType;
				var matching = variables.Where(v => v.Type == type).ToList();
				if (type != typeof(string) && type != typeof(object) && matching.Count == 1)
					value.Expression = matching[0].Name;
			}

			return Task.CompletedTask;
		}

		private static string? CalledScriptPath(ExecutableStep step) =>
			step.ActivityType == typeof(ExecuteScript)
				? step.PropertyValues.FirstOrDefault(v => v.PropertyName == nameof(ExecuteScript.FilePath))?.Value as string
				: null;

		/// <summary>The call's path is relative to the folder the run resolves script calls against (the dialog's folder).</summary>
		private void MoveToScript(AbstractStep[] steps, string scriptPath, string baseDirectory)
		{
			var script = new FileSaver(scriptPath).ReadScript(out var exception) ?? throw new InvalidDataException(scriptPath, exception);
			var first = steps[0];
			var parent = first.Parent;
			var index = first.Index;
			Script.DeleteSteps(steps, true);
			script.Logic.Add(steps);
			new FileSaver(scriptPath).Save(script);

			var call = StepFactory.Create(typeof(ExecuteScript));
			call.SetPropertyValue(nameof(ExecuteScript.FilePath), Path.GetRelativePath(baseDirectory, scriptPath));
			parent.Insert(index, call);
			EditableSteps.Clear();
		}

		/// <summary>Go-to steps and their targets, found again after each change.</summary>
		private void RefreshGoToDependencies()
		{
			_goToDependencies.Clear();
			var steps = AllSteps().ToList();
			foreach (var step in steps.OfType<ExecutableStep>().Where(s => typeof(GoToBase).IsAssignableFrom(s.ActivityType)))
			{
				var targetId = step.PropertyValues.FirstOrDefault(v => v.PropertyName == nameof(GoToBase.GUID))?.Value as string;
				var target = steps.FirstOrDefault(s => s.Id == targetId);
				_goToDependencies.Add(new GoToDependencyViewModel
				{
					SourceParentId = step.Parent?.Id,
					TargetStepId = targetId,
					TargetParentId = target?.Parent?.Id,
					SourceGlobalIndex = step.GlobalIndex,
					TargetGlobalIndex = target?.GlobalIndex,
				});
			}
		}
	}

	/// <summary>Walks the steps of a script.</summary>
	public class ScriptWalker
	{
		private readonly Script _script;

		public ScriptWalker(Script script) => _script = script;

		public IEnumerable<AbstractStep> AllSteps => Flatten(_script.Logic.Childs);

		/// <summary>The step that holds the property value (null when it is not in the script).</summary>
		public AbstractStep? FindStepByStepPropertyValueInScript(StepPropertyValue value) =>
			AllSteps.FirstOrDefault(s => s.PropertyValues.Contains(value));

		private static IEnumerable<AbstractStep> Flatten(IEnumerable<AbstractStep> steps) =>
			steps.SelectMany(s => Flatten(s.Childs).Prepend(s));
	}

	/// <summary>The variables a step of the script sees while it is edited: the script's parameters and variables, without values.</summary>
	public class ContextManager
	{
		private readonly Script _script;

		public ContextManager(Script script) => _script = script;

		public Task<Context> GetStepContextAsync(AbstractStep? step)
		{
			var context = new Context();
			foreach (var variable in _script.Params.Cast<Variable>().Concat(_script.Variables))
				context.Add(variable.Name, _script.Name, DataElementType.Simple, variable.Type, null);
			return Task.FromResult(context);
		}
	}
}
