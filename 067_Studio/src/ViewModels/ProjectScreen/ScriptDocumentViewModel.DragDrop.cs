using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using GongSolutions.Wpf.DragDrop;
using ReactiveUI;
using Studio.ViewModels.DragDrop;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>Where over the target step something is dropped.</summary>
	public readonly record struct DropPosition(RelativeInsertPosition Position)
	{
		public static implicit operator DropPosition(RelativeInsertPosition position) => new(position);

		public bool IsAfter => Position.HasFlag(RelativeInsertPosition.AfterTargetItem);

		public bool IsCenter => Position.HasFlag(RelativeInsertPosition.TargetItemCenter);
	}

	public enum DropMode
	{
		/// <summary>Inserted beside the target.</summary>
		Eligible,

		/// <summary>Inserted into the target (a step that holds steps).</summary>
		Decorate,

		Ineligible,
	}

	/// <summary>Steps dropped on the script: on a target step (before, after or into it) or at the end.</summary>
	public class StepDropData
	{
		public StepDropData(IEnumerable<AbstractStep> steps, AbstractStep? target = null, DropPosition position = default, bool isDirectlyOverElement = false)
		{
			Steps = steps.ToArray();
			Target = target;
			Position = position;
			IsDirectlyOverElement = isDirectlyOverElement;
		}

		public AbstractStep[] Steps { get; }

		public AbstractStep? Target { get; }

		public DropPosition Position { get; }

		public bool IsDirectlyOverElement { get; }
	}

	/// <summary>Files dropped on the script, where StepDropData says.</summary>
	public class FileDropData : StepDropData
	{
		public FileDropData(IEnumerable<string> files, AbstractStep? target = null, DropPosition position = default, bool isDirectlyOverElement = false)
			: base(Array.Empty<AbstractStep>(), target, position, isDirectlyOverElement)
		{
			Files = files.ToArray();
		}

		public string[] Files { get; }
	}

	/// <summary>Dropping steps (moved within the script or new from the activity panel) and files (as suggested activities).</summary>
	public partial class ScriptDocumentViewModel
	{
		private ReactiveCommand<StepDropData, Unit>? _dropStepData;
		private ReactiveCommand<FileDropData, Unit>? _dropFileData;

		public ReactiveCommand<StepDropData, Unit> DropStepData => _dropStepData ??= ReactiveCommand.Create<StepDropData>(data =>
		{
			Change(() => Drop(data, data.Steps));
			_lastItemsBeingDragDropped.Clear();
			foreach (var step in data.Steps)
				_lastItemsBeingDragDropped.Add(step);
		});

		public ReactiveCommand<FileDropData, Unit> DropFileData => _dropFileData ??= ReactiveCommand.CreateFromObservable<FileDropData, Unit>(DropFiles);

		/// <summary>Asks which of several activities a dropped file becomes.</summary>
		public Interaction<FileDropSuggestionsViewModel, Unit> SuggestActivity { get; } = new();

		public DropMode CheckDropDataEligibility(StepDropData? data)
		{
			if (data == null)
				return DropMode.Ineligible;
			if (data.Target is not { } target)
				return DropMode.Eligible;
			if (data.Steps.Any(s => s == target || s.IsAncestorOf(target)))
				return DropMode.Ineligible;
			return data.Position.IsCenter && data.IsDirectlyOverElement && target.CanHasChilds ? DropMode.Decorate : DropMode.Eligible;
		}

		/// <summary>Activities offered for a file: those whose SuggestedForFileTypes names its extension, higher priority first.</summary>
		public static IReadOnlyList<(Activity Activity, SuggestedForFileTypes Suggestion)> SuggestionsFor(string file, IEnumerable<Activity> activities)
		{
			var extension = Path.GetExtension(file).TrimStart('.');
			return activities
				.SelectMany(a => a.GetType().GetCustomAttributes<SuggestedForFileTypes>().Select(s => (Activity: a, Suggestion: s)))
				.Where(x => x.Suggestion.Extensions.Any(e => string.Equals(e.TrimStart('*', '.'), extension, StringComparison.OrdinalIgnoreCase)))
				.OrderByDescending(x => x.Suggestion.Priority)
				.ToList();
		}

		private void Drop(StepDropData data, AbstractStep[] steps)
		{
			AbstractStep parent;
			int index;
			if (data.Target is not { } target)
			{
				parent = Script.Logic;
				index = parent.Childs.Count;
			}
			else if (CheckDropDataEligibility(data) == DropMode.Decorate)
			{
				parent = target;
				index = target.Childs.Count;
			}
			else
			{
				parent = target.Parent ?? Script.Logic;
				index = target.Index + (data.Position.IsAfter ? 1 : 0);
			}

			// Moved steps leave their place first; one of them before the target shifts the index.
			var moved = steps.Where(s => s.Parent != null).ToArray();
			index -= moved.Count(s => s.Parent == parent && s.Index < index);
			Script.DeleteSteps(moved, true);
			parent.Insert(Math.Min(index, parent.Childs.Count), steps);
		}

		private IObservable<Unit> DropFiles(FileDropData data) =>
			data.Files.ToObservable()
				.Select(file =>
				{
					var suggestions = SuggestionsFor(file, ActivityManager.List);
					if (suggestions.Count <= 1)
						return Observable.Return((file, suggestions.FirstOrDefault()));
					var choice = new FileDropSuggestionsViewModel(Path.GetFileName(file), suggestions.Select(s => s.Activity).ToList());
					return SuggestActivity.Handle(choice)
						.Select(_ => (file, suggestions.FirstOrDefault(s => s.Activity == choice.SelectedActivity)));
				})
				.Concat()
				.Where(x => x.Item2.Activity != null)
				.ToList()
				.Select(picked =>
				{
					var steps = picked.Select(x =>
					{
						var step = StepFactory.Create(x.Item2.Activity);
						step.SetPropertyValue(x.Item2.Suggestion.PropertyName, x.file);
						return step;
					}).ToArray();
					if (steps.Length > 0)
						Change(() => Drop(data, steps));
					return Unit.Default;
				});
	}
}
