using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>
	/// The target of a go-to step, as the step properties panel edits it: the step picked by hovering goes to
	/// GetHoveredStep (the panel writes its id into the go-to step), and the target can be navigated to by id.
	/// </summary>
	public partial class ScriptDocumentViewModel
	{
		private Interaction<ExecutableStep, Unit>? _getHoveredStep;
		private ReactiveCommand<string, Unit>? _navigateToExecutableStepByStepId;
		private bool _isExecutableStepWithIdPresent;

		/// <summary>Handled by the panel of a go-to step; a step picked while no such panel handles it is dropped.</summary>
		public Interaction<ExecutableStep, Unit> GetHoveredStep
		{
			get
			{
				if (_getHoveredStep == null)
				{
					_getHoveredStep = new Interaction<ExecutableStep, Unit>();
					PropagateHoveredStepCommand
						.SelectMany(step => _getHoveredStep.Handle(step)
							.Catch<Unit, UnhandledInteractionException<ExecutableStep, Unit>>(_ => Observable.Return(Unit.Default)))
						.Subscribe();
				}

				return _getHoveredStep;
			}
		}

		/// <summary>Whether the step the shown go-to step names is in the script (set by the panel).</summary>
		public bool IsExecutableStepWithIdPresent
		{
			get => _isExecutableStepWithIdPresent;
			set => this.RaiseAndSetIfChanged(ref _isExecutableStepWithIdPresent, value);
		}

		/// <summary>Navigates to the step with the given id.</summary>
		public ReactiveCommand<string, Unit> NavigateToExecutableStepByStepIdCommand => _navigateToExecutableStepByStepId ??=
			ReactiveCommand.Create<string>(
				id => NavigatedStep = AllSteps().FirstOrDefault(step => step.Id == id) ?? NavigatedStep,
				this.WhenAnyValue(x => x.IsExecutableStepWithIdPresent));
	}

	public static class ScriptWalkerExtensions
	{
		/// <summary>The steps under <paramref name="from"/> (the whole script when null) that meet the criteria; only its children unless recursive.</summary>
		public static IEnumerable<AbstractStep> FindAllStepsByCriteria(this ScriptWalker walker, AbstractStep? from, Func<AbstractStep, bool> criteria, bool recursive)
		{
			var steps = from == null
				? recursive ? walker.AllSteps : walker.AllSteps.Where(step => step.Parent == null || step.Parent.IsRoot)
				: recursive ? Flatten(from.Childs) : from.Childs;
			return steps.Where(criteria).ToList();
		}

		private static IEnumerable<AbstractStep> Flatten(IEnumerable<AbstractStep> steps) => steps.SelectMany(step => Flatten(step.Childs).Prepend(step));
	}
}
