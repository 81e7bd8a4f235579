/*
 * Binds the interactions of a step property value editor view model to WPF windows and dialogs,
 * each method returning the BindInteraction disposable for the view's activation scope. Every
 * handler runs on RxApp.MainThreadScheduler, and most open a modal window tied to the view's
 * window. When that window closes, the handler passes the user's choice back through SetOutput, or
 * null when the user cancels.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Studio.LocalizationUI;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen.Panels;
using UI.Windows;
using VALVINOR.Core;
using VALVINOR.Logic;
using Images.Core;
using Ookii.Dialogs.Wpf;
using Recorder.SelectionWindows;
using ReactiveUI;
using Studio.Views.ProjectScreen.Tools;
using UI;
using Studio.ViewModels.ProjectScreen;

namespace Studio.Views.ProjectScreen.Panels
{
	internal static class StepPropertyViewExtensions
	{
		/// <remarks>
		/// Редактор значений для свойств теперь работает по принципу модального окна.
		/// Оставляю этот метод если в будущем захотим вернуть старый вариант показа редактора в модальном окне.
		/// В редакторах могут произойти следующие изменения:
		/// - телом контрола в ContentControl должен быть ProjectScreenView;
		/// - должен быть именованый ContentControl, например EditorContentControl;
		/// - диалог на закрытие редактора, кнопка в хидере тоже должны быть из вьюмодели;
		/// - хидер редактора принадлежит вьюхе в которой содержится ContentControl;
		/// </remarks>
		[Obsolete("Оставлено для возможности откатиться на редакторы в модальных окнах.")]
		internal static IDisposable BindShowEditorDialogInteraction<TView>(this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel> =>
			view.BindInteraction(view.ViewModel, vm => vm.ShowEditorDialog,
				context => Observable.Start(() =>
				{
					var stepPropertyValue = context.Input.StepPropertyValue;
					var step = context.Input.Step;
					var scriptContext = context.Input.ScriptContext;
					var scriptDocument = context.Input.ScriptDocument;
					// If any part of the input is missing, the handler returns at once without
					// creating an editor or window.
					if (stepPropertyValue is null || step is null || scriptContext is null ||
					    scriptDocument is null)
						return;

					// The enclosing ProjectScreenView supplies both the editor view model factory
					// and the editor view factory used below.
					var screenView = view.FindVisualAncestor<ProjectScreenView>();
					var vm = screenView.ViewModel.CreateEditorViewModel(
						new EditorCreationArguments(stepPropertyValue, step, scriptDocument, scriptContext));

					var parentWindow = view.GetWindow();
					var editorWindow = new Window
					{
						Owner = parentWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						ShowInTaskbar = false,
						UseLayoutRounding = true,
					};

					// These handlers answer the editor's closing prompts automatically. The using
					// disposes them when the lambda ends, which is after ShowDialog returns.
					using var disposables = new CompositeDisposable();
					vm.ClosingEditorDialogInteraction
						.RegisterHandler(interactionContext => interactionContext.SetOutput(true))
						.DisposeWith(disposables);
					vm.ForceCloseEditorWindowInteraction
						.RegisterHandler(interactionContext => interactionContext.SetOutput(Unit.Default))
						.DisposeWith(disposables);
					vm.ClosingEditorInteraction
						.RegisterHandler(interactionContext => interactionContext.SetOutput(true))
						.DisposeWith(disposables);
					vm.AcceptChangesInteraction
						.RegisterHandler(interactionContext =>
						{
							// The window is closed through the application dispatcher so that
							// Close runs on the UI thread whichever thread raised
							// AcceptChangesInteraction.
							System.Windows.Application.Current.Dispatcher.Invoke(() =>
							{
								editorWindow.GetWindow().Close();
							});
							interactionContext.SetOutput(Unit.Default);
						})
						.DisposeWith(disposables);

					// Create view for view model
					editorWindow.Content = ProjectScreenView.CreateEditorView(vm);

					// BlurContent is applied only when the owner is a MainWindow; otherwise the
					// expression is null, which a using statement accepts.
					using ((parentWindow as MainWindow)?.BlurContent())
					{
						// ShowDialog blocks until the editor window closes, so the output is set
						// only after the editor is gone.
						editorWindow.ShowDialog();
					}

					context.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler));

		internal static IDisposable BindShowElementSelectorInteraction<TView>(
			this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel>
		{
			return view.BindInteraction(view.ViewModel, vm => vm.ShowVisualElementSelector,
				context => Observable.StartAsync(async () =>
				{
					var selectWindow = new VisualProviderSelectionWindow(context.Input.Provider)
					{
						Owner = view.GetWindow(),
					};

					// The selection window runs asynchronously, and its result, whatever it holds,
					// is passed straight back as the interaction output.
					var result = await selectWindow.SelectElementAsync(context.Input.SelectorOptions);
					context.SetOutput(result);
				}, RxApp.MainThreadScheduler));
		}

		internal static IDisposable BindShowElementSelectorErrorInteraction<TView>(
			this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel>
		{
			return view.BindInteraction(view.ViewModel, vm => vm.ShowElementSelectorError,
				context => Observable.Start(() =>
				{
					// The exception message from the input is inserted into the localized error
					// text before the error box is shown.
					var messageText = string.Format(Messages.MessageBox_ChooseElementException_ErrorText,
						context.Input.Message);
					view.GetWindow().ShowError(messageText, Messages.MessageBox_ChooseElementException_Title);
					context.SetOutput(Unit.Default);
				}, RxApp.MainThreadScheduler));
		}

		/// <summary>
		/// Биндит показ интеракции на выбор региона экрана. Обрабатывает интеракцию showScreenRegionSelector.
		/// </summary>
		internal static IDisposable BindShowScreenRegionSelectorInteraction<TView>(
			this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel>
		{
			return view.BindInteraction(view.ViewModel, vm => vm.ShowScreenRegionSelector,
				context => Observable.Start(() =>
				{
					var window = view.GetWindow();

					// Разворачивать окно при выборе региона нельзя, из-за этого экран моргает и это плохо выглядит.
					// Поэтому просто скрываем его.
					window.Hide();
					// A null region means no region was picked and gives null output; otherwise a
					// picture is captured from that region. The window is shown again in both
					// cases.
					var region = RegionPickerWindow.PickRegion();
					if (region != null)
						context.SetOutput(PictureOperations.CreateFromScreenRegion(region.Value));
					else
						context.SetOutput(null);
					window.Show();
				}, RxApp.MainThreadScheduler));
		}

		internal static IDisposable BindShowFileDialogInteraction<TView>(this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel> =>
			view.BindInteraction(view.ViewModel, vm => vm.ShowFileDialog,
				context => Observable.Start(() =>
				{
					var filters = view.ViewModel.StepPropertyValue.Property.FilePathChooserFileExtensions;
					// With extensions { "*.txt", "*.csv" } the filter becomes
					// "(*.txt;*.csv)|*.txt;*.csv", a single entry whose label lists the patterns.
					// With none, the localized all-files filter is used.
					var filter = filters.Length > 0
						? $"({string.Join(';', filters)})|{string.Join(';', filters)}"
						: UIElements.OpenFileDialog_Filter_AllFiles;
					// Existence checks are off, so a path to a file or folder that does not exist
					// yet can be typed and returned.
					var fileDialog = new OpenFileDialog
					{
						CheckFileExists = false,
						CheckPathExists = false,
						Filter = filter,
					};
					// ShowDialog returns bool?, and only true yields a FileInfo; cancelling or
					// closing the dialog gives null.
					FileInfo? fileInfo = fileDialog.ShowDialog(view.GetWindow()) == true
						? new FileInfo(fileDialog.FileName)
						: null;
					context.SetOutput(fileInfo);
				}, RxApp.MainThreadScheduler));

		internal static IDisposable BindShowDirectoryDialogInteraction<TView>(this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel> =>
			view.BindInteraction(view.ViewModel, vm => vm.ShowDirectoryDialog,
				context => Observable.Start(() =>
				{
					var folderDialog = new VistaFolderBrowserDialog();
					// As with the file dialog, only a true result produces a DirectoryInfo; any
					// other result gives null.
					DirectoryInfo? directoryInfo = folderDialog.ShowDialog(view.GetWindow()) == true
						? new DirectoryInfo(folderDialog.SelectedPath)
						: null;
					context.SetOutput(directoryInfo);
				}, RxApp.MainThreadScheduler));

		internal static IDisposable BindShowStepIdDialogInteraction<TView>(this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel> =>
			view.BindInteraction(view.ViewModel, vm => vm.ShowStepIdDialog,
				context => Observable.Start(() =>
				{
					var folderDialog = new VistaFolderBrowserDialog();
					var res = folderDialog.ShowDialog(view.GetWindow());
					if (res == true)
					{
						var directoryInfo = new DirectoryInfo(folderDialog.SelectedPath);
					}
				}, RxApp.MainThreadScheduler));

		internal static IDisposable BindShowReadHotkeyWindow<TView>(this TView view)
			where TView : DependencyObject, IViewFor<StepPropertyValueEditorViewModel>
			=> view.BindInteraction(view.ViewModel, vm => vm.ShowHotKeyReader,
				context => Observable.Start(() =>
				{
					var window = view.GetWindow();

					var readerWindow = new HotkeyReaderWindow()
					{
						Owner = window,
					};
					readerWindow.ShowDialog();

					// The result is read from the static HotkeyReaderWindow.HotKeyData after
					// ShowDialog returns, not from the window instance.
					context.SetOutput(HotkeyReaderWindow.HotKeyData);
				}, RxApp.MainThreadScheduler));
	}
}
