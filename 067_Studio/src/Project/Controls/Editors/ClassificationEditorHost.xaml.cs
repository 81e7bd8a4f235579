/*
 * Hosts the classification editor in a ReactiveUI control, wiring it to its view model while the
 * control is active. On activation it passes the view model's step property into the editor. It
 * flags the view model as changed when the editor's classifier reports property changes. It
 * answers the view model's request for the current classifier, binds the OK button to the accept
 * command and adds the shared editor-window handlers. Every binding is disposed together on
 * deactivation.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Activities.Strings.Classification;
using VALVINOR.Logic;
using DynamicData.Binding;
using ReactiveUI;
using Studio.ViewModels.Editors;
using Studio.Views.Editors;

namespace Studio.Project.Controls.Editors
{
	/// <summary>
	/// Interaction logic for ClassificationEditorHost.xaml
	/// </summary>
	public sealed partial class ClassificationEditorHost : ReactiveUserControl<ClassificationEditorHostViewModel>, IEditorView
	{
		public ClassificationEditorHost()
		{
			InitializeComponent();
			this.WhenActivated(d =>
			{
				// One-way only: edits in the editor do not flow back to StepPropertyValue.
				this.OneWayBind(ViewModel, vm => vm.StepPropertyValue, v => v.editor.EditableStepProp)
				.DisposeWith(d);

				// The classifier is read only when Loaded fires, and null is skipped. Switch then
				// keeps just that classifier's property changes, each setting IsChanged to true.
				// Changes made before Loaded are not seen.
				this.editor.Events().Loaded
					.WithLatestFrom(this.WhenAnyValue(v => v.editor.EditableClassifier), (_, editableClassifier) => editableClassifier)
					.WhereNotNull()
					.Select(editableClassifier => editableClassifier.WhenAnyPropertyChanged())
					.Switch()
					.Select(_ => true)
					.BindTo(this, v => v.ViewModel.IsChanged)
					.DisposeWith(d);

				// Editor Component bindings
				this.BindInteraction(ViewModel, vm => vm.GetActualClassifier, GetActualClassifierHandler)
					.DisposeWith(d);

				// The editor's OK button runs AcceptChangesCommand.
				this.BindCommand(ViewModel, vm => vm.AcceptChangesCommand, v => v.editor.Button_OK)
					.DisposeWith(d);

				// Editor default handlers
				this.BindWindowTitleToEditorName(ViewModel)
					.DisposeWith(d);
				this.BindCloseWindowOnEscKey(ViewModel)
					.DisposeWith(d);
				this.BindClosingEditorWindowLogic(ViewModel)
					.DisposeWith(d);
				this.BindForceCloseEditorWindowInteraction(ViewModel)
					.DisposeWith(d);
				this.BindClosingEditorDialogInteraction(ViewModel)
					.DisposeWith(d);
			});
		}

		public bool ForceClose { get; set; }

		/// <summary>
		/// Answers the view model's GetActualClassifier interaction with the editor's current
		/// classifier. It sets the output first, then returns a single Unit to complete the
		/// handler.
		/// </summary>
		private IObservable<Unit> GetActualClassifierHandler(IInteractionContext<Unit, object> interaction)
		{
			interaction.SetOutput(this.editor.GetActualClassifier());

			return Observable.Return(Unit.Default);
		}
	}
}
