/*
 * Shows a script's steps as a multi-select tree in either a code style or a flowchart style, and
 * lets the user edit them through context-menu commands, paste, inline comment editing and
 * drag-and-drop. The constructor applies the style stored in application settings; on activation
 * it binds the tree's items and selection to the view model, wires the menu items to view model
 * commands, and answers the view model's interactions for the activity suggestion popup, the
 * go-to-step dialog and container refreshes. A settings-updated subscription re-applies the view
 * style and, when the strings display mode changes, asks every top-level step to redraw. The
 * control is both drag source and drop target: it packs the selected steps into StepDragData, asks
 * the view model whether a drop is allowed, and after a move refreshes the tree items of the
 * affected container. Clicking a step property hyperlink opens an editor, either through the
 * project screen or in its own modal window.
 */
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using DynamicData.Binding;
using GongSolutions.Wpf.DragDrop;
using ReactiveUI;
using Splat;
using Studio.DragDrop;
using Studio.Extensions;
using Studio.Project.Helpers;
using Studio.Settings;
using Studio.ViewModels.DragDrop;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels.Activities;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using UI;
using UI.Controls;
using UI.Windows;
using DataFormats = Studio.Project.Helpers.DataFormats;
using DragDropEffects = System.Windows.DragDropEffects;
using TreeView = UI.Controls.MultiSelectTreeView;
using TreeViewItem = UI.Controls.MultiSelectTreeViewItem;

namespace Studio.Views.ProjectScreen.Obsolete
{
    [Obsolete]
    public partial class ScriptDocumentView : ReactiveUserControl<ScriptDocumentViewModel>, IDropTarget, IDragSource
    {
        /// <summary>
        /// Resolved once through the service locator when the type is first used;
        /// HyperlinkProperty_Click reads it to choose between a non-modal and a modal editor.
        /// </summary>
        private static readonly IStudioPlatformOptions _platformOptions = Locator.Current.GetRequiredService<IStudioPlatformOptions>();

        /// <summary>
        /// Copied from settings on activation and compared on every settings update, so the
        /// representation refresh runs only when this one setting changed, not on every settings
        /// event.
        /// </summary>
        private StringsDisplayMode _stringsDisplayModeLastValue;

        /// <summary>
        /// Read by the hyperlink context-menu handlers below; both do nothing while it is null.
        /// </summary>
        private Hyperlink _hyperlink;

        /// <summary>
        /// A resource lookup and cast on every access; a missing or differently typed resource
        /// throws here.
        /// </summary>
        private Popup DragDropSuggestionPopup => (Popup)Resources["DragDropSuggestionPopup"];
        private Border DragDropSuggestionPopupBorder => (Border)DragDropSuggestionPopup.Child;
        private ContextMenu StepContextMenu => (ContextMenu)Resources["StepContextMenu"];
        /// <summary>
        /// Each menu item property searches the context menu's logical tree by name on every
        /// access; the command bindings on activation read each one once.
        /// </summary>
        private MenuItem ChangeCurrentStepMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("ChangeCurrentStepMenuItem");
        private MenuItem ToggleStepsEnabledMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("ToggleStepsEnabledMenuItem");
        private MenuItem ToggleStepsBreakpointsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("ToggleStepsBreakpointsMenuItem");
        private MenuItem WrapInContainerMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("WrapInContainerMenuItem");
        private MenuItem WrapInTryCatchMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("WrapInTryCatchMenuItem");
        private MenuItem MoveToNewScriptMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("MoveToNewScriptMenuItem");
        private MenuItem CutSelectedStepsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("CutSelectedStepsMenuItem");
        private MenuItem CopySelectedStepsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("CopySelectedStepsMenuItem");
        private MenuItem CopySelectedStepUIDMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("CopySelectedStepUIDMenuItem");
        private MenuItem DeleteSelectedStepsMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("DeleteSelectedStepsMenuItem");
        private MenuItem GoToKnowledgeBaseMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("GoToKnowledgeBaseMenuItem");
        private MenuItem OpenScriptInNewTabMenuItem => (MenuItem)StepContextMenu.FindLogicalChild("OpenScriptInNewTabMenuItem");

        /// <summary>
        /// Set to true in the constructor and cleared the first time the view model navigates to a
        /// step; nothing here sets it back to true.
        /// </summary>
        internal bool RestoreScrollOffset { get; private set; }

        /// <summary>
        /// The variant currently applied to the tree; the settings handler compares it with the
        /// stored setting so the style is swapped only when the two differ.
        /// </summary>
        public ScriptViewVariant ViewMode { get; private set; }

        public ScriptDocumentView()
        {
            RestoreScrollOffset = true;

            // Must run before SwitchScriptViewVariant, because that method uses TreeView and
            // FindResource, which are only available once the XAML is loaded.
            InitializeComponent();

            SwitchScriptViewVariant(ApplicationSettings.Default.ScriptViewVariant);

            // Every binding and subscription below is added to d, so it is created on each
            // activation and disposed on deactivation.
            this.WhenActivated(d =>
            {
                // The view model's EditableSteps collection drives the tree's multi-selection; the
                // right-click and paste code later read EditableSteps to find the single targeted
                // step.
                this.OneWayBind(ViewModel, vm => vm.EditableSteps, v => v.TreeView.SelectedItems)
                    .DisposeWith(d);

                // Only the direct children of the script's Logic step become the tree's root
                // items.
                this.OneWayBind(ViewModel, vm => vm.Script.Logic.Childs, v => v.TreeView.ItemsSource)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.IsTrackingHover, v => v.TreeView.IsTrackingHover)
                    .DisposeWith(d);

                #region Биндинги команд со значениями входов по умолчанию

                this.BindCommand(ViewModel, vm => vm.ChangeCurrentStep, v => v.ChangeCurrentStepMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.ToggleStepsEnabled, v => v.ToggleStepsEnabledMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.ToggleStepsBreakpoints, v => v.ToggleStepsBreakpointsMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.WrapSelectedInContainer, v => v.WrapInContainerMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.WrapSelectedInTryCatch, v => v.WrapInTryCatchMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.MoveSelectedToNewScript, v => v.MoveToNewScriptMenuItem)
                    .DisposeWith(d);
                // Cut and copy share one command, and the constant parameter is all that tells
                // them apart: true for the cut item, false for the copy item.
                this.BindCommand(ViewModel, vm => vm.CutOrCopy, v => v.CutSelectedStepsMenuItem, Observable.Return(true))
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.CutOrCopy, v => v.CopySelectedStepsMenuItem, Observable.Return(false))
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.CopyUID, v => v.CopySelectedStepUIDMenuItem, Observable.Return(false))
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.Delete, v => v.DeleteSelectedStepsMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.GoToKnowledgeBase, v => v.GoToKnowledgeBaseMenuItem)
                    .DisposeWith(d);
                this.BindCommand(ViewModel, vm => vm.OpenScriptInNewTab, v => v.OpenScriptInNewTabMenuItem)
                    .DisposeWith(d);

                #endregion

                // Each navigation turns off scroll restoring, then scrolls the first visual
                // TreeViewItem whose DataContext is the step into view; if no container exists for
                // it yet, the null-conditional makes this a no-op.
                this.WhenAnyObservable(v => v.ViewModel.NavigatedStep)
                    .Do(_ => RestoreScrollOffset = false)
                    .Subscribe(step => TreeView.FindVisualChild<System.Windows.Controls.TreeViewItem>(tvi => tvi.DataContext == step)?.BringIntoView())
                    .DisposeWith(d);

                this.BindVisualStateManager()
                    .DisposeWith(d);

                // The interaction completes only once the suggestion popup has closed, so the view
                // model's handler waits for the user's choice.
                this.BindInteraction(ViewModel, vm => vm.SuggestActivity,
                   context => Observable.StartAsync(async () =>
                   {
                       this.GetWindow().Focus();

                       DragDropSuggestionPopupBorder.Child = new Studio.Views.DragDrop.FileDropSuggestionsView() {
                           ViewModel = context.Input
                       };

                       var popup = this.DragDropSuggestionPopup;

                       popup.IsOpen = true;
                       // While waiting, picking a non-null SelectedActivity pushes false into
                       // IsOpen and closes the popup; the binding is disposed after the wait, so a
                       // later selection cannot close a future popup.
                       using (context.Input.WhenAnyValue(vm => vm.SelectedActivity).WhereNotNull().Select(_ => false)
                           .BindTo(popup, x => x.IsOpen))
                       {
                           // WhenAnyValue emits the current value first, which is true here
                           // because IsOpen was just set, so the wait ends only at the first
                           // actual close.
                           await popup.WhenAnyValue(x => x.IsOpen)
                               .Where(isOpen => !isOpen)
                               .Take(1);
                       }

                       // The output carries no data; any choice stays on the suggestions view
                       // model that was passed in as Input.
                       context.SetOutput(Unit.Default);
                   }, RxApp.MainThreadScheduler))
                   .DisposeWith(d);

                this.BindInteraction(ViewModel, vm => vm.ConfirmGoToStep,
                    context => Observable.Start(() =>
                    {
                        // ShowDialog returns a nullable bool, and null is mapped to false, so only
                        // an explicit true result confirms the go-to-step.
                        var view = new GoToStepIndexView() { ViewModel = context.Input, Owner = this.GetWindow() };
                        context.SetOutput(view.ShowDialog() ?? false);
                    }, RxApp.MainThreadScheduler))
                    .DisposeWith(d);

                this.BindFileCreationInteraction(ViewModel)
                   .DisposeWith(d);

                // Runs on the UI thread because RefreshContainer searches and refreshes visual
                // tree items.
                this.BindInteraction(ViewModel, vm => vm.RefreshViewContainers, context => Observable.Start(() =>
                {
                    //Iterate Parent recursive for correct recursive refresh.
                    foreach (var step in context.Input)
                    {
                        RefreshContainer(step);
                    }

                    context.SetOutput(Unit.Default); //Return ok!
                }, RxApp.MainThreadScheduler))
                .DisposeWith(d);

                _stringsDisplayModeLastValue = ApplicationSettings.Default.StringsDisplayMode;

                // Turns the SettingsUpdated event into an observable; ObserveOn makes the handler
                // run on the UI thread whichever thread raises the event, since it changes styles
                // and touches tree items.
                Observable.FromEventPattern(
                   handler => ApplicationSettings.Default.SettingsUpdated += handler,
                   handler => ApplicationSettings.Default.SettingsUpdated -= handler)
                   .ObserveOn(RxApp.MainThreadScheduler)
                   .Subscribe(_ =>
                   {
                       if (ViewMode != ApplicationSettings.Default.ScriptViewVariant)
                       {
                           SwitchScriptViewVariant(ApplicationSettings.Default.ScriptViewVariant);
                       }

                       if (_stringsDisplayModeLastValue != ApplicationSettings.Default.StringsDisplayMode)
                       {
                           // The stored value is updated first, so later settings events that
                           // leave this setting unchanged skip the refresh.
                           _stringsDisplayModeLastValue = ApplicationSettings.Default.StringsDisplayMode;
                           ApplicationSettings.Default.RaiseStringsDisplayModeChanged();

                           // Only top-level steps are told to redraw; nested steps are not visited
                           // here.
                           foreach (var step in ViewModel.Script.Logic.Childs)
                           {
                               step.RaiseRepresentationChanged();
                           }
                       }
                   })
                   .DisposeWith(d);

                // Подписаться именно на PreviewMouseLeftButtonUp, если подписаться на MouseLeftButtonUp
                // то вотчер свойства выполняется уже после обработчика клика, и в результате управление
                // отдается слишком поздно, чтобы отрабатывали бипки.
                // Почему вообще сделано так, а не через обычный клик, не знаю.
                TreeView.Events().PreviewMouseLeftButtonUp
                   .WithLatestFrom(this.WhenAnyValue(v => v.ViewModel.IsTrackingHover))
                   .Where(tuple => tuple.Item2)
                   .Select(_ => (TreeViewItem)TreeView.HoveredItem)
                   .WhereNotNull()
                   .Select(tvi => tvi.DataContext)
                   .OfType<ExecutableStep>()
                   .Where(step => step.EnableStatus)
                   .InvokeCommand(this, v => v.ViewModel.PropagateHoveredStepCommand)
                   .DisposeWith(d);

                // On right-click with exactly one editable step, that step's container is found
                // recursively and marked selected; with zero or several editable steps, or no
                // generated container, the selection is left as is.
                TreeView.Events()
                   .MouseRightButtonDown.Subscribe(_ =>
                   {
                       if (ViewModel.EditableSteps.Count == 1)
                       {
                           var tvi = FindTreeViewItemFromStepObjectRecursive(TreeView, ViewModel.EditableSteps[0]);
                           if (tvi != null)
                               tvi.IsSelected = true;
                       }
                   })
                   .DisposeWith(d);
            });
        }

        /// <summary>
        /// Any variant other than Code gets the flowchart style.
        /// </summary>
        private void SwitchScriptViewVariant(ScriptViewVariant newScriptViewVariant)
        {
            ViewMode = newScriptViewVariant;

            if (ViewMode == ScriptViewVariant.Code)
            {
                TreeView.Style = (Style)FindResource("ScriptTreeView");

                // In code mode horizontal scrolling is turned off, so long lines wrap to the panel
                // width. Switching back to flowchart restores this setting.
                ScrollViewer.SetHorizontalScrollBarVisibility(TreeView, ScrollBarVisibility.Disabled);
            }
            else // переключение в режим ScriptViewMode.Flowchart 
            {
                TreeView.Style = (Style)FindResource("ScriptFlowchart");

                // ClearValue is used rather than setting a value, so whatever the style or default
                // provides applies again.
                TreeView.ClearValue(ScrollViewer.HorizontalScrollBarVisibilityProperty);
            }
        }

        /// <summary>
        /// ContainerFromItem only finds direct items of this ItemsControl, so if the step is not
        /// one of them, the search goes depth-first through each child's generated container. Items
        /// without a generated container are skipped, so steps beneath them return null.
        /// </summary>
        private static System.Windows.Controls.TreeViewItem FindTreeViewItemFromStepObjectRecursive(ItemsControl itemsControl, AbstractStep step)
        {
            var tvi = itemsControl.ItemContainerGenerator.ContainerFromItem(step) as System.Windows.Controls.TreeViewItem;
            if (tvi != null)
            {
                return tvi;
            }
            else
            {
                foreach (AbstractStep o in itemsControl.Items)
                {
                    if (itemsControl.ItemContainerGenerator.ContainerFromItem(o) is System.Windows.Controls.TreeViewItem parentItemsControl)
                    {
                        if (parentItemsControl != null)
                        {
                            tvi = FindTreeViewItemFromStepObjectRecursive(parentItemsControl, step);
                        }

                        if (tvi != null)
                        {
                            return tvi;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// A left-button double press on a step row toggles its breakpoint, but only for steps that
        /// allow one; marking it handled stops further processing of that click.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (sender is FrameworkElement fe &&
                   fe.DataContext is AbstractStep step &&
                   step.CanHaveBreakPoint)
                {
                    ViewModel.ToggleBreakpoint(step);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Marking the event handled stops it from bubbling further up through the parent
        /// TreeViewItems and the tree.
        /// </summary>
        private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// In code mode, a request to show a whole element (empty TargetRect) is replaced by one
        /// for a zero-width strip of the element's full height at its left edge, so the tree
        /// scrolls vertically without a horizontal jump. For example, a 300×20 element becomes
        /// Rect(0,0,0,20). This checks the stored setting, not ViewMode.
        /// </summary>
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (ApplicationSettings.Default.ScriptViewVariant == ScriptViewVariant.Code
                && e.TargetRect == Rect.Empty)
            {
                if (e.TargetObject is FrameworkElement obj)
                {
                    Rect toVisible = new Rect(0, 0, 0, obj.ActualHeight);
                    obj.BringIntoView(toVisible);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Requires a view model, ScriptWalker and ContextManager. The sender is read through
        /// dynamic, so any sender with a DataContext holding a StepPropertyValue works. The owning
        /// step is found by the walker, its context is awaited, and then the editor opens through
        /// one of two paths.
        /// </summary>
        private async void HyperlinkProperty_Click(object sender, RoutedEventArgs e)
        {
            if (!(ViewModel is null || ViewModel.ScriptWalker is null || ViewModel.ContextManager is null))
            {
                if ((sender as dynamic)?.DataContext is StepPropertyValue stepPropertyValue)
                {
                    var step = ViewModel.ScriptWalker.FindStepByStepPropertyValueInScript(stepPropertyValue);

                    var context = await ViewModel.ContextManager.GetStepContextAsync(step);

                    if (_platformOptions.NonModalEditorWindows)
                    {
                        var projectScreenView = this.FindVisualAncestor<ProjectScreenView>();

                        // Outside a ProjectScreenView the click does nothing.
                        if (projectScreenView == null)
                        {
                            return;
                        }

                        // ReactiveCommand.Execute returns a cold observable, so the Subscribe call
                        // is what actually runs the command.
                        projectScreenView.ViewModel.OpenEditorCommand.Execute(new EditorCreationArguments(stepPropertyValue, step, (ScriptDocumentViewModel)ViewModel, context))
                            .Subscribe();
                    }
                    else
                    {
                        var parentWindow = this.GetWindow();

                        // The modal path asks the project screen's view model for the editor view
                        // model, then hosts its view in a window centred on the owner and kept out
                        // of the taskbar.
                        var editorViewModel = this.FindVisualAncestor<ProjectScreenView>().ViewModel.CreateEditorViewModel(
                            new EditorCreationArguments(stepPropertyValue, step, (ScriptDocumentViewModel)ViewModel, context));
                        var editorWindow = new Window
                        {
                            Owner = parentWindow,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            ShowInTaskbar = false,
                            UseLayoutRounding = true
                        };

                        // Disposables for cleanup
                        // RxBinding doesn't seems applicable here
                        using (var disposables = new CompositeDisposable())
                        {
                            // The handlers registered here live only as long as the dialog: the
                            // CompositeDisposable removes them after ShowDialog returns. Both
                            // closing interactions are answered true.
                            editorViewModel.ClosingEditorDialogInteraction.RegisterHandler(context =>
                            {
                                context.SetOutput(true);
                            })
                            .DisposeWith(disposables);

                            editorViewModel.ForceCloseEditorWindowInteraction.RegisterHandler(context =>
                            {
                                context.SetOutput(default);
                            })
                            .DisposeWith(disposables);

                            editorViewModel.ClosingEditorInteraction.RegisterHandler(context =>
                            {
                                context.SetOutput(true);
                            })
                            .DisposeWith(disposables);

                            // Accepting closes the editor window through the dispatcher, which
                            // ends ShowDialog and leaves both using blocks; the output is the
                            // default value.
                            editorViewModel.AcceptChangesInteraction.RegisterHandler(context =>
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    editorWindow.GetWindow().Close();
                                });
                                context.SetOutput(default);
                            })
                            .DisposeWith(disposables);

                            editorWindow.Content = ProjectScreenView.CreateEditorView(editorViewModel);

                            // When the owner is the MainWindow, its content is blurred while the
                            // dialog is open and restored when the returned disposable is
                            // disposed; for other owners using receives null, which C# allows.
                            using (parentWindow is MainWindow mainWindow ? mainWindow.BlurContent() : null)
                            {
                                editorWindow.ShowDialog();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the item click handlers and this handler, then clears the menu. Clearing
        /// ContextMenu is what turns later firings into no-ops through the null check.
        /// </summary>
        private void HyperlinkProperty_ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            //событие срабатывает несколько раз => надо фильтровать
            if (_hyperlink?.ContextMenu != null)
            {
                //удалить Click
                foreach (MenuItem item in _hyperlink.ContextMenu.Items)
                {
                    item.Click -= HyperlinkProperty_ContextMenu_MenuItem_Click;
                }

                _hyperlink.ContextMenu.Closed -= HyperlinkProperty_ContextMenu_Closed;
                _hyperlink.ContextMenu = null;
            }
        }

        /// <summary>
        /// The clicked item's Tag holds the enum value to assign; items whose Tag is not an Enum,
        /// or a hyperlink whose DataContext is not a StepPropertyValue, change nothing.
        /// </summary>
        private void HyperlinkProperty_ContextMenu_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                if (menuItem.Tag is Enum value)
                {
                    if (_hyperlink?.DataContext is StepPropertyValue svp)
                    {
                        svp.Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Paste is refused without a view model or step data on the clipboard. The target is the
        /// single editable step, or null when none or several are editable, and null means a paste
        /// at the root level.
        /// </summary>
        private async void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null ||
                !System.Windows.Clipboard.ContainsData(DataFormats.CopyStepFormat))
            {
                e.CanExecute = false;
            }
            else
            {
                var step = ViewModel.EditableSteps.Count > 1
                   ? null
                   : ViewModel.EditableSteps.FirstOrDefault();

                e.CanExecute = step == null || step.IsRoot || step.Parent.CanHasChilds || step.CanHasChilds; // На корневой или Контейнер или Наследник контейнера. Тот же контейнер

                if (e.CanExecute)
                {
                    //проверяем, какой шаг пытаемся вставить в общем. Может содержать и другие шаги, но по идее с общим должно быть совместимо
                    var clipSteps = await ClipboardHelper.GetSteps();

                    if (clipSteps != null && clipSteps.FirstOrDefault() != null)
                    {
                        //проверка перед вставкой
                        if (step != null)
                        {
                            // Pasting after a step needs both sides to agree: the first clipboard
                            // step must accept following the target, and the target must accept
                            // preceding it.
                            if (!clipSteps.First().CanFollow(step) ||
                               !step.CanPrecede(clipSteps.First()))
                            {
                                e.CanExecute = false;
                            }
                        }

                        //проверка вставки в корень
                        if (step == null)
                        {
                            // At the root, pasting is refused if the first clipboard step declares
                            // any allowed preceding siblings or the last declares any allowed
                            // subsequent siblings.
                            if (clipSteps.First().AllowedPrecedingSiblings.Any() ||
                               clipSteps.Last().AllowedSubsequentSiblings.Any())
                            {
                                e.CanExecute = false;
                            }
                        }
                    }
                }
            }

            // Handled is set on every path, including the refusals.
            e.Handled = true;
        }

        private async void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            if (System.Windows.Clipboard.ContainsData(DataFormats.CopyStepFormat))
            {
                //проверяем, какой шаг пытаемся вставить в общем
                var clipSteps = await ClipboardHelper.GetSteps();

                if (ViewModel != null)
                {
                    // The target is chosen the same way as in Paste_CanExecute, so InsertAt
                    // receives the same step that was checked, or null for the root and for
                    // multi-selection.
                    var step = ViewModel.EditableSteps.Count > 1
                        ? null
                        : ViewModel.EditableSteps.FirstOrDefault();
                    ViewModel.InsertAt(step, clipSteps);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Enabled only when the tree's selected item is an ExecutableStep.
        /// </summary>
        private void StartByStep_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (TreeView.SelectedItem is ExecutableStep executableSteps)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        #region IDropTarget

        /// <summary>
        /// Step drags and file drags are told apart by their data. The view model decides whether a
        /// drop is allowed and whether it inserts or highlights; this method only maps that
        /// decision to an effect and an adorner.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            if (dropInfo.Data is StepDragData stepDragData)
            {
                // A step drag without DragInfo leaves Effects and the adorner unchanged.
                if (dropInfo.DragInfo is null)
                {
                    return;
                }

                var stepDropData = dropInfo.ToStepDropData();

                // A step with no Source is dragged in as a copy, while one with a Source is moved.
                // Any DropMode value not handled here throws.
                var result = ViewModel.CheckDropDataEligibility(stepDropData);
                (DragDropEffects dropAllowed, Type dropAdorner) = result switch
                {
                    DropMode.None => (DragDropEffects.None, null),
                    DropMode.Insert => (stepDragData.Source == null ? DragDropEffects.Copy : DragDropEffects.Move, DropTargetAdorners.Insert),
                    DropMode.Highlight => (stepDragData.Source == null ? DragDropEffects.Copy : DragDropEffects.Move, DropTargetAdorners.Highlight),
                    _ => throw new InvalidOperationException($"Неизвестное значение DragOverResult: {result}")
                };

                dropInfo.Effects = dropAllowed;
                dropInfo.DropTargetAdorner = dropAdorner;
            }
            else if (dropInfo.ToFileDropData() is FileDropData fileDropData)
            {
                // Files are always dropped as copies.
                var result = ViewModel.CheckDropDataEligibility(fileDropData);
                (DragDropEffects dropAllowed, Type dropAdorner) = result switch
                {
                    DropMode.None => (DragDropEffects.None, null),
                    DropMode.Insert => (DragDropEffects.Copy, DropTargetAdorners.Insert),
                    DropMode.Highlight => (DragDropEffects.Copy, DropTargetAdorners.Highlight),
                    _ => throw new InvalidOperationException($"Неизвестное значение DragOverResult: {result}")
                };

                dropInfo.Effects = dropAllowed;
                dropInfo.DropTargetAdorner = dropAdorner;
            }
        }

        /// <summary>
        /// Drops are handed to the view model's commands. Steps copied in from the activity tree
        /// get their property values auto-completed one by one after the drop.
        /// </summary>
        async void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (dropInfo.ToStepDropData() is StepDropData stepDragData)
            {
                await ViewModel.DropStepData.Execute(stepDragData);

                if (dropInfo.Effects == DragDropEffects.Copy
                    && dropInfo.DragInfo.SourceItem is ActivityTreeItemViewModel)
                {
                    foreach (var step in stepDragData.Steps)
                    {
                        await ViewModel.AutoCompletePropertyValuesAsync(step);
                    }
                }

                // After a move, the container of the dragged item's Parent is refreshed, using
                // Parent as it stands once the drop command has finished.
                if (dropInfo.Effects == DragDropEffects.Move)
                {
                    if (dropInfo.DragInfo?.SourceItem is AbstractStep step
                       && step.Parent != null)
                    {
                        RefreshContainer(step.Parent);
                    }
                }
            }
            else if (dropInfo.ToFileDropData() is FileDropData fileDragData)
            {
                await ViewModel.DropFileData.Execute(fileDragData);
            }

            if (dropInfo.VisualTargetItem is UIElement visual)
            {
                // Focus is moved to the target item at Input priority, after pending layout work,
                // and awaited so the method ends only after focus is set.
                await Dispatcher.BeginInvoke(new Func<bool>(visual.Focus), DispatcherPriority.Input);
            }
        }

        #endregion IDropTarget

        #region IDragSourceAdvised

        /// <summary>
        /// Only draggable steps can start a drag, and not while hover tracking is on, when a left
        /// click picks a step instead.
        /// </summary>
        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return dragInfo.SourceItem is AbstractStep step
                && step.IsDragable
                && !TreeView.IsTrackingHover;
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            // Dragging an item that is not part of a multi-selection first narrows the selection
            // to that item, so the drag carries only it; a multi-selected item keeps the whole
            // selection.
            if (dragInfo.VisualSourceItem is TreeViewItem tvi && !tvi.IsMultiSelected)
            {
                //если учитывать выделение, то это будет другой контрол
                //многие функции сломает, привязанные к контролу
                TreeView.SelectSingleItem(tvi);
            }

            dragInfo.Effects = DragDropEffects.Move;

            // Only draggable selected steps are sent, ordered by GlobalIndex, so a drop keeps
            // document order; steps selected at indices 7 then 2 travel as [2, 7].
            var outputData = TreeView.SelectedItems.Cast<AbstractStep>()
                .Where(item => item.IsDragable)
                .OrderBy(item => item.GlobalIndex);

            dragInfo.Data = new StepDragData(outputData, ViewModel);
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void DragCancelled()
        {
        }

        /// <summary>
        /// Any exception during drag-and-drop is shown as an error box with its type and message,
        /// and returning true reports it as handled.
        /// </summary>
        public bool TryCatchOccurredException(Exception exception)
        {
            MessageBoxes.ShowError(this.GetWindow(),
                string.Format(LocalizationUI.Messages.MessageBox_DragAndDropError_Format,
                $"{exception.GetType()} {exception.Message}"),
                string.Empty);

            return true;
        }

        public void DragDropOperationFinished(System.Windows.DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        #endregion IDragSourceAdvised

        /// <summary>
        /// Each comment is shown as a TextBlock and edited in a TextBox in the same Grid; a double
        /// click swaps the read-only block for the editor, if the Grid has one.
        /// </summary>
        private void CommentBlock_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var tb = sender as TextBlock;
                var txtBox = (tb?.Parent as Grid)?.Children?.OfType<TextBox>()?.FirstOrDefault();

                if (txtBox != null)
                {
                    tb.Visibility = Visibility.Collapsed;
                    txtBox.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Losing focus swaps back from the editor to the read-only block.
        /// </summary>
        private void CommentBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;
            var tb = (txtBox?.Parent as Grid)?.Children?.OfType<TextBlock>()?.FirstOrDefault();

            if (tb != null)
            {
                tb.Visibility = Visibility.Visible;
                txtBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The comment step's text is updated on every change, not only when editing ends.
        /// </summary>
        private void CommentBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is FrameworkElement && ((FrameworkElement)sender).DataContext is CommentStep comment &&
                (sender as TextBox).Text is string text)
            {
                comment.Text = text;
            }
        }

        /// <summary>
        /// Escape moves focus to the next element, which fires LostFocus and returns the comment to
        /// read-only display.
        /// </summary>
        private void CommentBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox txtBox &&
                e.Key == Key.Escape)
            {
                txtBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Walks up from the step through its parents and refreshes the items of the first
        /// deletable step that has a visual TreeViewItem, then stops. Non-deletable steps are
        /// passed over. A Container step first refreshes its own parent chain recursively, so
        /// nested containers are refreshed from the outside in. If no deletable ancestor has a
        /// container, nothing is refreshed.
        /// </summary>
        private void RefreshContainer(AbstractStep step)
        {
            AbstractStep currentStep = step;

            while (currentStep != null)
            {
                if (currentStep.CanBeDeleted)
                {
                    if (currentStep is ExecutableStep exStep &&
                       exStep.ActivityType == typeof(Container))
                    {
                        RefreshContainer(exStep.Parent);
                    }

                    // The search uses DataContext.Equals, so it relies on the step's own equality
                    // rather than on reference identity.
                    var tvi = TreeView.FindVisualChild<System.Windows.Controls.TreeViewItem>(_ => _.DataContext.Equals(currentStep));
                    if (tvi != null)
                    {
                        tvi.Items.Refresh();

                        break;
                    }
                }

                currentStep = currentStep.Parent;
            }
        }
    }
}
