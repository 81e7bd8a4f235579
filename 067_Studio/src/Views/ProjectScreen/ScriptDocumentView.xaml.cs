/*
 * Shows a script's steps as a multi-select tree in either a text style or a flowchart style, taken
 * from application settings, and lets the user edit, drag, drop and paste steps. On activation it
 * binds view model state and context-menu commands to the tree, answers the view model's
 * interactions (a drop-suggestion popup, a go-to-step dialog, container refreshes) and reacts to
 * settings changes, navigation and mouse clicks. Every subscription made there is disposed through
 * the activation disposable when the view deactivates. As drag source and drop target it builds
 * drag data from the selection and sends eligibility checks and drops to the view model. The
 * remaining members are routed event and command handlers for paste, breakpoints, property
 * hyperlinks and comment editing.
 */
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Engine;
using DynamicData.Binding;
using GongSolutions.Wpf.DragDrop;
using ReactiveUI;
using Splat;
using VALVINOR.Extensions;
using Studio.Constants;
using Studio.DragDrop;
using Studio.Extensions;
using Studio.Helpers;
using Studio.LocalizationUI;
using Studio.Project.Helpers;
using Studio.Settings;
using Studio.ViewModels;
using Studio.ViewModels.DragDrop;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels.Activities;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.DragDrop;
using Studio.Views.ProjectScreen.Tools;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using RaldeVo;
using Studio.Project;
using Studio.Project.Helpers.SnippetCollection;
using UI;
using UI.Controls;
using UI.Controls.ScriptTreeView;
using UI.Resources;
using UI.ViewModels.CodeEditor;
using Activity = VALVINOR.Core.Activity;
using Container = VALVINOR.Core.Base.Container;
using DataFormats = Studio.Project.Helpers.DataFormats;
using CopyAction = UI.ViewModels.CodeEditor.CopyAction;
using PasteAction = UI.ViewModels.CodeEditor.PasteAction;
using UI.ViewModels.CodeEditor.Settings;
using UI.ViewModels.GoTo;
using UI.Windows;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using OneOf;
using Studio.ViewModels.ProjectScreen.Panels;
using System.Reactive.Disposables;

namespace Studio.Views.ProjectScreen
{
	public partial class ScriptDocumentView : ReactiveUserControl<ScriptDocumentViewModel>, IDropTarget, IDragSource
	{
		/// <summary>
		/// Resolved once and shared by every instance. HyperlinkProperty_Click reads it to choose
		/// between opening an editor through the project screen's command and showing a modal
		/// window.
		/// </summary>
		private static readonly IStudioPlatformOptions _platformOptions = Locator.Current.GetRequiredService<IStudioPlatformOptions>();

		public ScriptDocumentView()
		{
			// Starts true and is set to false by the first navigated step. Its setter is private
			// and this class never sets it back to true.
			RestoreScrollOffset = true;
			InitializeComponent();
			// Everything registered in this callback is added to d, so it ends when the view
			// deactivates and is registered again on the next activation.
			this.WhenActivated(d =>
			{
				// Applies the current style before any binding fills the tree.
				this.SwitchScriptViewVariant(ApplicationSettings.Default.ScriptViewVariant);

				// One-way only: the view model's editable steps drive the tree's selection.
				this.OneWayBind(ViewModel,
					vm => vm.EditableSteps,
					v => v.TreeView.SelectedItems)
					.DisposeWith(d);

				// The tree's top-level items are the children of the script's Logic.
				this.OneWayBind(ViewModel,
					vm => vm.Script.Logic.Childs,
					v => v.TreeView.ItemsSource)
					.DisposeWith(d);

				this.OneWayBind(ViewModel,
					vm => vm.IsTrackingHover,
					v => v.TreeView.IsTrackingHover)
					.DisposeWith(d);

				this.OneWayBind(ViewModel,
						vm => vm.LastItemsBeingDragDropped,
						v => v.TreeView.LastItemsBeingDragDropped)
					.DisposeWith(d);

				this.OneWayBind(ViewModel,
						vm => vm.CanExpandAllSteps,
						v => v.TreeView.CanExpandAllSteps)
					.DisposeWith(d);

				this.OneWayBind(ViewModel,
						vm => vm.GoToDependencies,
						v => v.TreeView.GoToDependencies)
					.DisposeWith(d);

				// The command targets are menu items looked up by name in the StepContextMenu
				// resource, not named fields.
				this.BindCommand(ViewModel,
						vm => vm.ChangeCurrentStep,
						v => v.ChangeCurrentStepMenuItem)
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.ToggleStepsEnabled,
						v => v.ToggleStepsEnabledMenuItem)
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.ToggleStepsBreakpoints,
						v => v.ToggleStepsBreakpointsMenuItem)
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.WrapSelectedInContainer,
						v => v.WrapInContainerMenuItem)
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.WrapSelectedInTryCatch,
						v => v.WrapInTryCatchMenuItem)
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.MoveSelectedToNewScript,
						v => v.MoveToNewScriptMenuItem)
					.DisposeWith(d);

				// Cut and Copy share one command. The constant parameter tells them apart: true
				// for the cut item here, false for the copy item below.
				this.BindCommand(ViewModel,
						vm => vm.CutOrCopy,
						v => v.CutSelectedStepsMenuItem,
						Observable.Return(true))
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.CutOrCopy,
						v => v.CopySelectedStepsMenuItem,
						Observable.Return(false))
					.DisposeWith(d);

				// CopyUID always receives the constant false parameter.
				this.BindCommand(ViewModel,
						vm => vm.CopyUID,
						v => v.CopySelectedStepUIDMenuItem,
						Observable.Return(false))
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.Delete,
						v => v.DeleteSelectedStepsMenuItem)
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.GoToKnowledgeBase,
						v => v.GoToKnowledgeBaseMenuItem)
					.DisposeWith(d);

				this.BindCommand(ViewModel,
						vm => vm.OpenScriptInNewTab,
						v => v.OpenScriptInNewTabMenuItem)
					.DisposeWith(d);

				// Each non-null navigated step turns off scroll-offset restoring at once. After a
				// 10 ms throttle on the UI thread, only the last step in a burst is handled. Its
				// container is looked up among the tree's realized visual children, scrolled into
				// view with animation and made the only selection. If that container is not
				// realized, nothing else happens.
				this.WhenAnyValue(v => v.ViewModel.NavigatedStep).WhereNotNull()
					.Do(_ => RestoreScrollOffset = false)
					.Throttle(TimeSpan.FromMilliseconds(10), RxApp.MainThreadScheduler)
					.Subscribe(step =>
					{
						// Matches by step Id rather than by reference. Every realized container's
						// DataContext is cast to AbstractStep.
						var tvi = TreeView.FindVisualChildren<MultiSelectTreeViewItem>().FirstOrDefault(x => ((AbstractStep)x.DataContext).Id == step.Id);

						if (tvi != null)
						{
							((ScriptTreeViewItem)tvi).BringIntoViewAnimated();
							TreeView.SelectSingleItem(tvi);
						}
					})
					.DisposeWith(d);

				this.BindVisualStateManager()
						.DisposeWith(d);

				// The popup shows a FileDropSuggestionsView for the interaction's input. When that
				// view model's SelectedActivity becomes non-null, the binding sets IsOpen to
				// false. The await ends on the first closed value, however the popup was closed,
				// and only then does the interaction get its Unit output.
				this.BindInteraction(ViewModel,
					vm => vm.SuggestActivity,
					context =>
					{
						return Observable.StartAsync(async () =>
							{
								Window window = this.GetWindow();
								window.Focus();
								DragDropSuggestionPopupBorder.Child = new FileDropSuggestionsView
								{
									ViewModel = context.Input
								};
								var popup = DragDropSuggestionPopup;
								popup.IsOpen = true;

								// Disposed when the async lambda returns, so a later selection on
								// the same suggestion view model no longer closes this popup.
								using var popupClosedBindingDisposable = context.Input
									.WhenAnyValue(vm => vm.SelectedActivity)
									.WhereNotNull()
									.Select(_ => false)
									.BindTo(popup, x => x.IsOpen);

								// ожидаем закрытие popup
								await popup
									.WhenAnyValue(x => x.IsOpen)
									.Where(isOpen => !isOpen)
									.Take(1);

								// The caller of SuggestActivity stays waiting until this point,
								// which is after the popup closes.
								context.SetOutput(Unit.Default);
							},
							RxApp.MainThreadScheduler);;
					})
					.DisposeWith(d);

				this.BindInteraction(ViewModel,
						vm => vm.ConfirmGoToStep,
						context =>
						{
							// Blocks on the UI thread while the modal dialog is open. The output
							// is true only when ShowDialog returns true; a false or null result
							// gives false.
							return Observable.Start(() =>
								{
									var view = new GoToStepIndexView
									{
										ViewModel = context.Input,
										Owner = this.GetWindow()
									};
									context.SetOutput(view.ShowDialog() == true);
								},
								RxApp.MainThreadScheduler);
						})
					.DisposeWith(d);

				this.BindFileCreationInteraction(ViewModel)
					.DisposeWith(d);

				// For each step the view model sends, the nearest realized container above it has
				// its Items refreshed.
				this.BindInteraction(ViewModel,
						vm => vm.RefreshViewContainers,
						context => Observable.Start(() =>
							{
								foreach (var step in context.Input)
									RefreshContainer(step);
								context.SetOutput(Unit.Default);
							},
							RxApp.MainThreadScheduler))
					.DisposeWith(d);

				// Records the value at activation so the settings handler reacts only when the
				// mode actually changes.
				_stringsDisplayModeLastValue = ApplicationSettings.Default.StringsDisplayMode;
				Observable.FromEventPattern(
						h => ApplicationSettings.Default.SettingsUpdated += h,
						h => ApplicationSettings.Default.SettingsUpdated -= h)
					.ObserveOn(RxApp.MainThreadScheduler)
					.Subscribe(_ =>
					{
						// Restyles the tree only when the stored ViewMode differs from the new
						// setting.
						if (ViewMode != ApplicationSettings.Default.ScriptViewVariant)
							SwitchScriptViewVariant(ApplicationSettings.Default.ScriptViewVariant);
						if (_stringsDisplayModeLastValue !=
							ApplicationSettings.Default.StringsDisplayMode)
						{
							_stringsDisplayModeLastValue = ApplicationSettings.Default.StringsDisplayMode;
							ApplicationSettings.Default.RaiseStringsDisplayModeChanged();
							// Walks every step in the script and raises RepresentationChanged on
							// each, so all displayed text is rebuilt for the new strings mode.
							foreach (AbstractStep childStep in new ScriptWalker(this.ViewModel.Script).AllSteps)
								childStep.RaiseRepresentationChanged();
						}
					})
					.DisposeWith(d);

				// In hover-tracking mode, releasing the left button over an item sends that step
				// to PropagateHoveredStepCommand. The item must not be multi-selected and must
				// hold an enabled ExecutableStep; a click with no hovered item, or one outside
				// hover tracking, is dropped.
				TreeView.Events()
					.PreviewMouseLeftButtonUp
					.WithLatestFrom(this.WhenAnyValue(v => v.ViewModel.IsTrackingHover))
					.Where(tuple => tuple.Item2)
					.Select(_ => TreeView.HoveredItem)
					.WhereNotNull()
					.Where(tvi => !tvi.IsMultiSelected)
					.Select(tvi => tvi.DataContext)
					.OfType<ExecutableStep>()
					.Where(step => step.IsEffectivelyEnabled)
					.InvokeCommand(this, v => v.ViewModel.PropagateHoveredStepCommand)
					.DisposeWith(d);
				
				// Реализция кастомного выделения по правой кнопке мыши
				TreeView.Events()
					.MouseRightButtonDown
					.Subscribe(_ =>
					{
						// Only a single editable step is reselected, so the context menu targets
						// it. With zero or several editable steps, nothing changes.
						if (ViewModel.EditableSteps.Count == 1)
						{
							var tree_view_item = FindTreeViewItemFromStepObjectRecursive(TreeView, ViewModel.EditableSteps[0]);
							if (tree_view_item != null) 
								tree_view_item.IsSelected = true;
						}
					}).DisposeWith(d);
			});
		}

    /// <summary>
    /// Last strings display mode seen by the settings handler; it is compared against the setting
    /// to detect a change.
    /// </summary>
    private Studio.Settings.StringsDisplayMode _stringsDisplayModeLastValue;
    /// <summary>
    /// Hyperlink whose context menu the menu handlers detach and whose StepPropertyValue receives
    /// the chosen enum value. Both handlers do nothing while it is null.
    /// </summary>
    private Hyperlink _hyperlink;

		internal bool RestoreScrollOffset { get; private set; }

		/// <summary>
		/// Variant last applied by SwitchScriptViewVariant.
		/// </summary>
		public ScriptViewVariant ViewMode { get; private set; }

		/// <summary>
		/// Looked up from Resources by key on every access, so the popup and its Border child are
		/// the same resource instances each time.
		/// </summary>
		private Popup DragDropSuggestionPopup => (Popup)Resources["DragDropSuggestionPopup"];
		private Border DragDropSuggestionPopupBorder => (Border)DragDropSuggestionPopup.Child;
		
		#region Script Step Context Menu

		/// <summary>
		/// Each menu-item property below uses its own name as the logical-child search key, so a
		/// property and its menu item must keep identical names.
		/// </summary>
		private ContextMenu StepContextMenu => (ContextMenu)Resources["StepContextMenu"];

		private MenuItem ChangeCurrentStepMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(ChangeCurrentStepMenuItem));
		private MenuItem ToggleStepsEnabledMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(ToggleStepsEnabledMenuItem));
		private MenuItem ToggleStepsBreakpointsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(ToggleStepsBreakpointsMenuItem));
		private MenuItem WrapInContainerMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(WrapInContainerMenuItem));
		private MenuItem WrapInTryCatchMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(WrapInTryCatchMenuItem));
		private MenuItem MoveToNewScriptMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(MoveToNewScriptMenuItem));
		private MenuItem CutSelectedStepsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(CutSelectedStepsMenuItem));
		private MenuItem CopySelectedStepsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(CopySelectedStepsMenuItem));
		private MenuItem CopySelectedStepUIDMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(CopySelectedStepUIDMenuItem));
		private MenuItem DeleteSelectedStepsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(DeleteSelectedStepsMenuItem));
		private MenuItem GoToKnowledgeBaseMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(GoToKnowledgeBaseMenuItem));
		private MenuItem OpenScriptInNewTabMenuItem => (MenuItem)StepContextMenu.FindLogicalChild(nameof(OpenScriptInNewTabMenuItem));

		#endregion Script Step Context Menu

		#region EventHandlers

		private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Only a double click toggles a breakpoint. Marking it handled keeps it from bubbling
			// further, and steps that cannot hold a breakpoint are left unhandled.
			if (e.ClickCount == 2)
			{
				if (sender is FrameworkElement element)
				{
					if (element.DataContext is AbstractStep step && step.CanHaveBreakPoint)
					{
						ViewModel.ToggleBreakpoint(step);
						e.Handled = true;
					}
				}
			}
		}

		private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Marks every double click on an item handled, so ancestor items and the tree do not
			// receive it.
			e.Handled = true;
		}

		private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Only in the text view, and only when the whole element is requested (TargetRect is
			// Rect.Empty), the request is replaced by a zero-width rectangle at the element's left
			// edge. For an element 300 wide and 24 high this is Rect(0, 0, 0, 24), so only
			// vertical scrolling follows.
			if (ApplicationSettings.Default.ScriptViewVariant == ScriptViewVariant.Text && e.TargetRect == Rect.Empty)
			{
				if (e.TargetObject is FrameworkElement element)
				{
					var rect = new Rect(0, 0, 0, element.ActualHeight);
					element.BringIntoView(rect);
					e.Handled = true;
				}
			}
		}

		private async void HyperlinkProperty_Click(object sender, RoutedEventArgs e)
		{
			// Needs the view model, its ScriptWalker and its ContextManager; if any is missing,
			// the click does nothing.
			if (ViewModel != null && ViewModel.ScriptWalker != null && ViewModel.ContextManager != null)
			{
				// The sender is read through dynamic, so any sender with a DataContext works. A
				// DataContext that is not a StepPropertyValue ends the handler.
				var step_property_value = ((dynamic)sender)?.DataContext as StepPropertyValue;
				
				if (step_property_value != null)
				{
					// Finds the step that owns the clicked value, then loads that step's context
					// before any editor is created.
					var step = ViewModel.ScriptWalker.FindStepByStepPropertyValueInScript(step_property_value);
					var context = await ViewModel.ContextManager.GetStepContextAsync(step);
					
					if (_platformOptions.NonModalEditorWindows)
					{
						var project_screen = this.FindVisualAncestor<ProjectScreenView>();
						if (project_screen == null)
							return;

						// ReactiveUI's Execute returns a cold observable, so the Subscribe call is
						// what actually runs the command.
						project_screen.ViewModel.OpenEditorCommand
							.Execute(new EditorCreationArguments(step_property_value, step, ViewModel, context))
							.Subscribe();
					}
					else
					{
						var project_screen = this.FindVisualAncestor<ProjectScreenView>();
						var editor_view_model = project_screen.ViewModel.CreateEditorViewModel(new EditorCreationArguments(step_property_value, step, ViewModel, context));

						var mainWindow = this.GetWindow();
						// не используем наше кастомное DialogWindow, потому что оно не имеет тень,
						// что усложняет визуальное восприятие если диалоговое окно выходит за пределы главного окна Studio
						var editorWindow = new Window
						{
							Owner = mainWindow,
							WindowStartupLocation = WindowStartupLocation.CenterOwner,
							ShowInTaskbar = false,
							UseLayoutRounding = true
						};
						// Collects the handlers registered on the editor view model. The finally
						// block disposes them after the dialog closes, so they no longer point at
						// this window.
						var editorWindowSubscriptions = new CompositeDisposable();
						try
						{
							// Closing confirmations are answered true at once, and a force-close
							// request is just completed, so the modal editor never asks the user.
							editor_view_model.ClosingEditorDialogInteraction.RegisterHandler(context =>
							{
								context.SetOutput(true);
							}).DisposeWith(editorWindowSubscriptions);

							editor_view_model.ForceCloseEditorWindowInteraction.RegisterHandler(context =>
							{
								context.SetOutput(Unit.Default);
							}).DisposeWith(editorWindowSubscriptions);

							editor_view_model.ClosingEditorInteraction.RegisterHandler(context =>
							{
								context.SetOutput(true);
							}).DisposeWith(editorWindowSubscriptions);

							// Accepting changes closes the editor window on the dispatcher, which
							// ends ShowDialog below.
							editor_view_model.AcceptChangesInteraction.RegisterHandler(context =>
							{
								Application.Current.Dispatcher.Invoke(() =>
								{
									editorWindow.GetWindow().Close();
								});
								context.SetOutput(Unit.Default);
							}).DisposeWith(editorWindowSubscriptions);

							editorWindow.Content = ProjectScreenView.CreateEditorView(editor_view_model);
							// MainWindow content is blurred while the dialog is open and restored
							// when the try block ends. If the owner is not a MainWindow, this is
							// null and nothing is blurred.
							using var _ = (mainWindow as MainWindow)?.BlurContent();
							editorWindow.ShowDialog();
						}
						finally
						{
							editorWindowSubscriptions?.Dispose();
						}
					}
				}
			}
		}

		private void HyperlinkProperty_ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			// Detaches the item click handlers and this handler, then removes the menu from the
			// hyperlink. This runs only when the hyperlink still has a context menu.
			if (_hyperlink?.ContextMenu != null)
			{
				foreach (var item in _hyperlink.ContextMenu.Items)
				{
					((MenuItem)item).Click -= HyperlinkProperty_ContextMenu_MenuItem_Click;
				}
				_hyperlink.ContextMenu.Closed -= HyperlinkProperty_ContextMenu_Closed;
				_hyperlink.ContextMenu = null;
			}
		}

		private void HyperlinkProperty_ContextMenu_MenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem menu_item)
			{
				// Each item's Tag carries the enum value to assign. Items whose Tag is not an Enum
				// are ignored.
				var enum_value = menu_item.Tag as Enum;
				if (enum_value != null)
				{
					if (_hyperlink?.DataContext is StepPropertyValue step_property_value)
					{
						step_property_value.Value = enum_value;
					}
				}
			}
		}

		private async void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Paste is refused with no view model or no step data on the clipboard.
			if (ViewModel == null || !Clipboard.ContainsData(DataFormats.CopyStepFormat))
				e.CanExecute = false;
			else
			{
				// Several selected steps count as no target, the same as an empty selection.
				var selectedItem = ViewModel.EditableSteps.Count > 1
					? null
					: ViewModel.EditableSteps.FirstOrDefault();

				// IsRoot is checked before Parent, so a root target never dereferences its parent.
				// Paste is allowed with no target, at the root, where the parent takes children,
				// or where the target itself does.
				e.CanExecute = selectedItem == null || selectedItem.IsRoot || selectedItem.Parent.CanHasChilds || selectedItem.CanHasChilds;

				if (e.CanExecute)
				{
					var clipboardSteps = await ClipboardHelper.GetSteps();

					if (clipboardSteps != null && clipboardSteps.FirstOrDefault() != null)
					{
						if (selectedItem != null)
						{
							// If the first pasted step cannot follow the target, or the target
							// cannot precede it, pasting is still allowed when the target can hold
							// children.
							if (!clipboardSteps.First().CanFollow(selectedItem) || !selectedItem.CanPrecede(clipboardSteps.First()))
							{
								if (!selectedItem.CanHasChilds)
									e.CanExecute = false;
							}
						}

						var allowedPrecedingSiblings = clipboardSteps.First().AllowedPrecedingSiblings != null && clipboardSteps.First().AllowedPrecedingSiblings.Any();
						var allowedSubsequentSiblings = clipboardSteps.Last().AllowedSubsequentSiblings != null && clipboardSteps.Last().AllowedSubsequentSiblings.Any();

						// With no target, a block whose first step needs preceding siblings or
						// whose last step needs subsequent siblings is refused.
						if (selectedItem == null && (allowedPrecedingSiblings || allowedSubsequentSiblings))
							e.CanExecute = false;
					}
				}
			}

			// Marked handled whatever the result, so the query does not route further.
			e.Handled = true;
		}

		private async void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (this.ViewModel == null)
				return;
			if (Clipboard.ContainsData(DataFormats.CopyStepFormat))
			{
				var clipboardSteps = await ClipboardHelper.GetSteps();
				// Inserts after the last editable step. With none, a null position is passed to
				// InsertAt.
				var lastItem = this.ViewModel.EditableSteps.LastOrDefault();
				this.ViewModel.InsertAt(lastItem, clipboardSteps);
				e.Handled = true;
			}
		}

		private void StartByStep_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enabled only when the tree's selected item is an ExecutableStep.
			var selectedStep = TreeView.SelectedItem as ExecutableStep;
			e.CanExecute = selectedStep != null;
		}

		#endregion EventHandlers

		#region IDropTarget Members

		void IDropTarget.DragOver(IDropInfo dropInfo)
		{
			DragDropEffects dragDropEffects;
			Type? dropTargetAdorner;

			// Step drags are Move when the drag data has a Source, meaning existing steps, and
			// Copy otherwise. Eligible shows the insert adorner, Decorate the highlight adorner,
			// and Ineligible no effect.
			if (dropInfo.Data is StepDragData)
			{
				var stepDragData = (StepDragData)dropInfo.Data;

				// Without drag info the method returns before setting any effect or adorner.
				if (dropInfo.DragInfo is null)
					return;

				var stepDropData = dropInfo.ToStepDropData();
				var dragOverResult = ViewModel.CheckDropDataEligibility(stepDropData);

				switch (dragOverResult)
				{
					case DropMode.Eligible:
						dragDropEffects = stepDragData.Source != null ? DragDropEffects.Move : DragDropEffects.Copy;
						dropTargetAdorner = DropTargetAdorners.Insert;
						break;
					case DropMode.Decorate:
						dragDropEffects = stepDragData.Source != null ? DragDropEffects.Move : DragDropEffects.Copy;
						dropTargetAdorner = DropTargetAdorners.Highlight;
						break;
					case DropMode.Ineligible:
						dragDropEffects = DragDropEffects.None;
						dropTargetAdorner = null;
						break;
					default:
						throw new InvalidOperationException($"Неизвестное значение DragOverResult: {dragOverResult}");
				}
			}
			else if (dropInfo.ToFileDropData() is { } fileDropData)
			{
				var dragOverResult = ViewModel.CheckDropDataEligibility(fileDropData);

				switch (dragOverResult)
				{
					case DropMode.Eligible:
						dragDropEffects = DragDropEffects.Copy;
						dropTargetAdorner = DropTargetAdorners.Insert;
						break;
					case DropMode.Decorate:
						dragDropEffects = DragDropEffects.Copy;
						dropTargetAdorner = DropTargetAdorners.Highlight;
						break;
					case DropMode.Ineligible:
						dragDropEffects = DragDropEffects.None;
						dropTargetAdorner = null;
						break;
					default:
						throw new InvalidOperationException($"Неизвестное значение DragOverResult: {dragOverResult}");
				}
			}
			else
				return;

			dropInfo.Effects = dragDropEffects;
			dropInfo.DropTargetAdorner = dropTargetAdorner;
		}

		async void IDropTarget.Drop(IDropInfo dropInfo)
		{
			if (dropInfo.ToStepDropData() is { } stepDropData)
			{
				// The drop itself is done by the view model command. The steps below act on its
				// outcome.
				await ViewModel.DropStepData.Execute(stepDropData);

				if (dropInfo.Effects == DragDropEffects.Copy)
				{
					// Steps newly created from the activity tree get their property values
					// auto-completed one at a time, in drop order.
					if (dropInfo.DragInfo.SourceItem is ActivityTreeItemViewModel)
					{
						foreach (var step in stepDropData.Steps)
						{
							await ViewModel.AutoCompletePropertyValuesAsync(step);
						}
					}
				}

				if (dropInfo.Effects == DragDropEffects.Move)
				{
					// After a move, the old parent's container is refreshed so the moved step no
					// longer shows there. This runs only for an AbstractStep source with a
					// non-null Parent.
					if (dropInfo.DragInfo?.SourceItem is AbstractStep { Parent: { } step })
						RefreshContainer(step);
				}
			}
			else if (dropInfo.ToFileDropData() is { } fileDropData)
			{
				await ViewModel.DropFileData.Execute(fileDropData);
			}

			// Focus is queued at Input priority so the tree can generate its new items first.
			if (dropInfo.VisualTargetItem is { } visual)
				// фокусируем на визуальном элементе после того как TreeView закончил инициализировать свои Items
				await Dispatcher.BeginInvoke(new Func<bool>(visual.Focus), DispatcherPriority.Input);
		}

		#endregion IDropTarget Members

		#region IDragSource Members

		public bool CanStartDrag(IDragInfo dragInfo)
		{
			var abstractStep = dragInfo.SourceItem as AbstractStep;
			// Drags start only from draggable steps and never while hover tracking is on.
			return abstractStep != null && abstractStep.IsDragable && !TreeView.IsTrackingHover;
		}

		public void StartDrag(IDragInfo dragInfo)
		{
			var multiSelectView = dragInfo.VisualSourceItem as MultiSelectTreeViewItem;

			// Grabbing an item outside the multi-selection makes it the only selection, so the
			// drag carries it rather than the earlier selection.
			if (multiSelectView != null && !multiSelectView.IsMultiSelected)
				TreeView.SelectSingleItem(multiSelectView);

			dragInfo.Effects = DragDropEffects.Move;

			// Sorting by GlobalIndex keeps script order whatever the order of selection. Selecting
			// steps 7 then 3 gives drag data in the order 3, 7.
			var selectedItems = TreeView.SelectedItems.Cast<AbstractStep>().Where(item => item.IsDragable).OrderBy(item => item.GlobalIndex);
			dragInfo.Data = new StepDragData(selectedItems, ViewModel);
		}

		public void Dropped(IDropInfo dropInfo)
		{
		}

		public void DragCancelled()
		{
		}

		/// <summary>В случае непойманного exception вводит пользователя в заблуждение - пользователь выходит из режима перетаскивания (отпускает кнопку мыши), но программа считает что это недоступно, и пользователь продолжает перетаскивать</summary>
		public bool TryCatchOccurredException(Exception exception)
		{
			// Shows the exception's type and message, then returns true to report the exception as
			// handled.
			UI.Windows.MessageBoxes.ShowError
			(
				this.GetWindow(),
				string.Format(Messages.MessageBox_DragAndDropError_Format, $"{exception.GetType()} {exception.Message}")
			);

			return true;
		}

		public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
		{
		}

		#endregion IDragSource Members

		#region Script Step Panel Presentation Mode Toggling

		private void HandleStringsCommentBoxOverlayBorderMouseClick(object sender, MouseButtonEventArgs e)
		{
			var overlayBorder = sender as Border;
			// Both siblings are looked up in the overlay's parent Grid. A single click changes
			// nothing.
			var commentBox = (overlayBorder?.Parent as Grid)?.Children?.OfType<TextBlock>().FirstOrDefault();

			if (e.ClickCount == 2)
			{
				var textBox = (overlayBorder?.Parent as Grid)?.Children?.OfType<RaldeVoTextBox>().FirstOrDefault();
				if (textBox != null)
				{
					if (commentBox != null)
					{
						commentBox.Visibility = Visibility.Collapsed;
					}

					// Raising the text box above the overlay lets it take input. The caret goes to
					// the end of the text, so text of length 12 gives caret index 12.
					Panel.SetZIndex(overlayBorder, 0);
					Panel.SetZIndex(textBox, 1);
					textBox.Focus();
					textBox.CaretIndex = textBox.Text.Length;
				}
			}
		}

		private void HandleFlowchartCommentBlockMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// A double click swaps the flowchart comment's TextBlock for the TextBox in the same
			// Grid.
			if (e.ClickCount == 2)
			{
				var textBlock = sender as TextBlock;
				var textBox = (textBlock?.Parent as Grid)?.Children?.OfType<TextBox>().FirstOrDefault();
				if (textBox != null)
				{
					textBlock.Visibility = Visibility.Collapsed;
					textBox.Visibility = Visibility.Visible;
				}
			}
		}

		private void HandleFlowchartCommentBoxLostFocus(object sender, RoutedEventArgs e)
		{
			var textBox = sender as TextBox;
			var textBlock = (textBox?.Parent as Grid)?.Children?.OfType<TextBlock>().FirstOrDefault();
			// Swaps back only if the Grid also holds a TextBlock.
			if (textBlock != null)
			{
				textBox.Visibility = Visibility.Collapsed;
				textBlock.Visibility = Visibility.Visible;
			}
		}

		private void CommentBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			var commentStep = (sender as FrameworkElement)?.DataContext as CommentStep;
			var newText = (sender as TextBox)?.Text;
			// Writes every text change straight into the CommentStep.
			if (commentStep != null && newText != null)
				commentStep.Text = newText;
		}

		private void HandleCommentBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox != null)
			{
				// Escape moves focus to the next element, which takes focus out of the box and
				// raises its LostFocus.
				if (e.Key == Key.Escape)
				{
					textBox.MoveFocus(new System.Windows.Input.TraversalRequest(FocusNavigationDirection.Next));
				}
			}
		}

		#endregion Script Step Panel Presentation Mode Toggling

		private void RefreshContainer(AbstractStep step)
		{
			AbstractStep currentStep = step;

			// Walks up from the step and skips steps that cannot be deleted. The first deletable
			// step with a realized container has its Items refreshed, and the walk stops there. A
			// Container step first refreshes from its own parent.
			while (currentStep != null)
			{
				if (currentStep.CanBeDeleted)
				{
					// For a Container P inside Q, the recursive call refreshes Q's container
					// before P's.
					if (currentStep is ExecutableStep exStep && exStep.ActivityType == typeof(Container))
						RefreshContainer(exStep.Parent);

					// Matches containers by DataContext equality with the step.
					var focusedItem = TreeView.FindVisualChild<TreeViewItem>(d => d.DataContext.Equals(currentStep));
					if (focusedItem != null)
					{
						focusedItem.Items.Refresh();
						return;
					}
				}
				currentStep = currentStep.Parent;
			}
		}
		
		private void SwitchScriptViewVariant(ScriptViewVariant newScriptViewVariant)
		{
			ViewMode = newScriptViewVariant;
			// Both branches set the style from a resource and change the horizontal scroll bar.
			if (ViewMode == ScriptViewVariant.Text)
			{
				TreeView.Style = (Style)FindResource("ScriptTreeViewStyle");
				// The text view wraps to the width of the panel, so horizontal scrolling is turned
				// off. Switching to flowchart turns it back on.
				ScrollViewer.SetHorizontalScrollBarVisibility(TreeView, ScrollBarVisibility.Disabled);
			}
			else
			{
				TreeView.Style = (Style)FindResource("ScriptFlowchart");
				// ClearValue removes the local value instead of setting one, so the style or
				// default applies again.
				TreeView.ClearValue(ScrollViewer.HorizontalScrollBarVisibilityProperty);
			}
		}

		private static TreeViewItem FindTreeViewItemFromStepObjectRecursive(ItemsControl itemsControl, AbstractStep step)
		{
			// Tries this control's own generator first, then descends depth-first through realized
			// child containers in item order. Items with no generated container, such as those
			// under collapsed or virtualized branches, are not found, and the result is then null.
			var tree_view_item = itemsControl.ItemContainerGenerator.ContainerFromItem(step) as TreeViewItem;
			
			if (tree_view_item != null)
				return tree_view_item;

			foreach (AbstractStep item in itemsControl.Items)
			{
				var child_item = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

				if (child_item != null)
				{
					if (child_item is not null) 
						tree_view_item = FindTreeViewItemFromStepObjectRecursive(child_item, step);
					if (tree_view_item is not null)
						return tree_view_item;
				}
			}

			return null;
		}
	}
}
