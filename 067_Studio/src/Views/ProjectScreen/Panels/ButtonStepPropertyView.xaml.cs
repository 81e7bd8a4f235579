/*
 * Runs the view model's EditProperty command when EditButton is clicked, and binds the
 * editor-dialog interaction. Both subscriptions are created on each activation and disposed on
 * deactivation.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;
using System.Reactive.Linq;
using System.Windows.Controls.Primitives;
using VALVINOR.Core.Attributes;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using UI.Themes;

namespace Studio.Views.ProjectScreen.Panels;

[ViewContract("ButtonStepPropertyView")]
[PropertyView(nameof(StepPropertyDescriptionKey.ExpressionArguments), nameof(StepPropertyDescriptionKey.Classifier),
	nameof(StepPropertyDescriptionKey.TeachMLInputModel), nameof(StepPropertyDescriptionKey.FormFieldModel),
	nameof(StepPropertyDescriptionKey.DictionarySettings), nameof(StepPropertyDescriptionKey.DataTableSettings),
	nameof(StepPropertyDescriptionKey.FilteringSettings))]
public partial class ButtonStepPropertyView
{
	public ButtonStepPropertyView()
	{
		InitializeComponent();

		this.WhenActivated(d =>
		{
			// A new ViewModel rebuilds the click stream, and Switch unsubscribes the previous one
			// so clicks never reach an outdated view model. Each click is mapped to Unit.Default
			// for the command.
			this.WhenAnyValue(v => v.ViewModel)
				.Select(vm => Observable.Select(EditButton.Events().Click, _ => vm))
				.Switch()
				.Select(_ => Unit.Default)
				.InvokeCommand(this, v => v.ViewModel!.EditProperty)
				.DisposeWith(d);

			// The disposable this returns is tied to the activation scope, like the click wiring
			// above.
			this.BindShowEditorDialogInteraction()
				.DisposeWith(d);
		});
	}
}
