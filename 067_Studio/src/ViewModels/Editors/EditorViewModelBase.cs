using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.Editors
{
	/// <summary>
	/// An editor of one step property: OK writes the edited value into the property (one undo point of the script)
	/// and closes the window; closing a dirty editor asks whether to save.
	/// </summary>
	public abstract class EditorViewModelBase : ReactiveObject, IEditorViewModel
	{
		private bool _isDirty;

		protected EditorViewModelBase(EditorCreationArguments? arguments)
		{
			StepPropertyValue = arguments?.StepPropertyValue!;
			Step = arguments?.Step!;
			ScriptDocument = arguments?.ScriptDocument!;
			ScriptContext = arguments?.ScriptContext!;
			// A dialog host closes its window through AcceptChangesInteraction; a window of its own closes by force-close.
			AcceptChangesCommand = ReactiveCommand.CreateFromObservable(() => SaveChanges()
				.SelectMany(_ => AcceptChangesInteraction.Handle(Unit.Default)
					.Catch<Unit, UnhandledInteractionException<Unit, Unit>>(_ => Observable.Return(Unit.Default)))
				.SelectMany(_ => ForceCloseEditorWindowInteraction.Handle(Unit.Default)), CanAccept);
			ClosingEditorInteraction.RegisterHandler(context => !IsDirty
				? Observable.Return(Unit.Default).Do(_ => context.SetOutput(true))
				: ClosingEditorDialogInteraction.Handle(new EditorClosingInfo(Name, Step?.Title ?? string.Empty, ScriptDocument?.Name ?? string.Empty))
					.SelectMany(answer => (answer == true ? SaveChanges() : Observable.Return(Unit.Default))
						.Do(_ => context.SetOutput(answer.HasValue))));
		}

		public StepPropertyValue StepPropertyValue { get; }

		public AbstractStep Step { get; }

		public ScriptDocumentViewModel ScriptDocument { get; }

		public Context ScriptContext { get; }

		public virtual string Name => StepPropertyValue?.Property?.ScreenName ?? StepPropertyValue?.PropertyName ?? string.Empty;

		public bool IsDirty
		{
			get => _isDirty;
			protected set => this.RaiseAndSetIfChanged(ref _isDirty, value);
		}

		public virtual bool CanSave => CanAccept.Value;

		/// <summary>Whether OK can save now (an editor with invalid input sets false).</summary>
		protected System.Reactive.Subjects.BehaviorSubject<bool> CanAccept { get; } = new(true);

		public ReactiveCommand<Unit, Unit> AcceptChangesCommand { get; }

		public Interaction<IEditorViewModel, bool> ClosingEditorInteraction { get; } = new();

		public Interaction<EditorClosingInfo, bool?> ClosingEditorDialogInteraction { get; } = new();

		public Interaction<Unit, Unit> ForceCloseEditorWindowInteraction { get; } = new();

		/// <summary>Asked by OK after saving when the editor is shown as a dialog (the host closes it).</summary>
		public Interaction<Unit, Unit> AcceptChangesInteraction { get; } = new();

		/// <summary>The value the editor holds now, written into the property by OK.</summary>
		protected abstract object? GetEditedValue();

		/// <summary>Writes the edited value into the property as one undo point of the script.</summary>
		protected virtual IObservable<Unit> SaveChanges()
		{
			var value = GetEditedValue();
			Apply(() => StepPropertyValue.SetValue(value!, true));
			return Observable.Return(Unit.Default);
		}

		protected void Apply(Action change)
		{
			if (ScriptDocument != null)
				ScriptDocument.Change(change);
			else
				change();
			IsDirty = false;
		}
	}
}
