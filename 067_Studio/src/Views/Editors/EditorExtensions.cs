/*
 * Extension methods that connect an editor view to its window, each returning an IDisposable
 * subscription that the caller disposes to unwire it. They keep the window title in sync with the
 * view model's name, step and dirty flag, close the window on Escape, and route closing through
 * the view model's interactions. The closing paths share the view's ForceClose flag. The Closing
 * handler cancels every close while the flag is false, and the paths that really close set it to
 * true before calling Close, so that second close goes through.
 */
using VALVINOR.Logic;
using ReactiveUI;
using Studio.LocalizationUI;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive;
using System.Windows;
using System.Windows.Input;
using UI;

namespace Studio.Views.Editors;

internal static class EditorExtensions
{
	#region Title

	internal static IDisposable BindWindowTitleToEditorName<TView, TViewModel>(this TView view, TViewModel? viewModel)
		where TView : DependencyObject, IEditorView, IViewFor<TViewModel>
		where TViewModel : ReactiveObject, Studio.ViewModels.Editors.IEditorViewModel
		=> view.WhenAnyValue(v => v.ViewModel.Name, v => v.ViewModel.Step, v => v.ViewModel.IsDirty)
				.Subscribe(
						t =>
						{
							var (name, step, isDirty) = t;
							// The title is rebuilt whenever any of the three values changes. For
							// example, a dirty editor gets the "* " prefix, a step that is not an
							// ExecutableStep gives an empty title, and a null step gives a null
							// index.
							var editorTitle = string.Format(UIElements.EditorWindow_Title_Template, isDirty ? "* " : string.Empty, name, (step as ExecutableStep)?.Title ?? string.Empty, step?.GlobalIndex);
							view.GetWindow().Title = editorTitle;
						});

	#endregion

	#region Window

	internal static IDisposable BindCloseWindowOnEscKey<TView, TViewModel>(this TView view, TViewModel? viewModel)
		where TView : DependencyObject, IEditorView, IViewFor<TViewModel>
		where TViewModel : ReactiveObject, Studio.ViewModels.Editors.IEditorViewModel
			=> view.GetWindow().Events().KeyDown.Where(e => e.Key == Key.Escape)
					.Subscribe(_ =>
					{
						// This only requests a close, so it goes through the Closing handling
						// below and can still be cancelled.
						view.GetWindow().Close();
					});

	internal static IDisposable BindClosingEditorWindowLogic<TView, TViewModel>(this TView view, TViewModel? viewModel)
		where TView : DependencyObject, IEditorView, IViewFor<TViewModel>
		where TViewModel : ReactiveObject, Studio.ViewModels.Editors.IEditorViewModel
	{
		// Do runs before Where so Cancel is set on every Closing event. When ForceClose is true,
		// Cancel becomes false and the event is filtered out, so the view model is not asked
		// again.
		var windowClosing = view.GetWindow().Events().Closing
				.Do(args => args.Cancel = !view.ForceClose)
				.Where(_ => !view.ForceClose);

		//if there's no viewModel (e.g., creating a new delegate), close the window
		var closeEditorWindow = windowClosing
				.WithLatestFrom(view.WhenAnyValue(v => v.ViewModel), (_, currentViewModel) => currentViewModel)
				//otherwise let the view model decide whether the window may close
				.SelectMany(currentViewModel => currentViewModel?.ClosingEditorInteraction.Handle(currentViewModel) ?? Observable.Return(true))
				.Where(needClose => needClose)
				//now close window
				.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ =>
				{
					view.ForceClose = true; // this will allow the window to close and not be cancelled again
					view.GetWindow().Close();
				});

		return closeEditorWindow;
	}

	internal static IDisposable BindForceCloseEditorWindowInteraction<TView, TViewModel>(this TView view, TViewModel? viewModel)
		where TView : DependencyObject, IEditorView, IViewFor<TViewModel>
		where TViewModel : ReactiveObject, Studio.ViewModels.Editors.IEditorViewModel
			=> view.BindInteraction(viewModel, vm => vm.ForceCloseEditorWindowInteraction, context => Observable.Start(() =>
			{
				// ForceClose is set before Close so the Closing handler lets the close through
				// instead of cancelling it.
				view.ForceClose = true;
				view.GetWindow().Close();
				// The Unit output completes the interaction for the view model that is awaiting
				// it.
				context.SetOutput(System.Reactive.Unit.Default);
			}, RxApp.MainThreadScheduler));

	internal static IDisposable BindClosingEditorDialogInteraction<TView, TViewModel>(this TView view, TViewModel? viewModel)
		where TView : DependencyObject, IEditorView, IViewFor<TViewModel>
		where TViewModel : ReactiveObject, Studio.ViewModels.Editors.IEditorViewModel
			=> view.BindInteraction(viewModel, vm => vm.ClosingEditorDialogInteraction, context => Observable.Start(() =>
			{
				// CanSave picks both the message template and the buttons, YesNoCancel when saving
				// is possible and OKCancel when it is not.
				var messageBoxImage = viewModel.CanSave ? Messages.MessageBox_EditorClosing : Messages.MessageBox_EditorClosing_CantSave;
				var result = UI.Windows.MessageBoxes.Show(
						Window.GetWindow(view),
						string.Format(messageBoxImage, context.Input.PropertyName, context.Input.StepName, context.Input.ScriptName),
						Messages.MessageBox_EditorClosingTitle,
						viewModel.CanSave ? MessageBoxButton.YesNoCancel : MessageBoxButton.OKCancel);

				// Yes maps to true and No to false. Cancel maps to null. OK is only offered when
				// CanSave is false, so it yields false.
				context.SetOutput(result switch
				{
					MessageBoxResult.Yes => true,
					MessageBoxResult.OK => viewModel.CanSave,
					MessageBoxResult.No => false,
					MessageBoxResult.Cancel => null,
					_ => throw new UnreachableException()
				});
			}, RxApp.MainThreadScheduler));

	#endregion
}
