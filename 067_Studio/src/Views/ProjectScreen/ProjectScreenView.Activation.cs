/*
 * Connects the project screen view to its view model each time the view activates.
 * HandleActivation receives the activation's CompositeDisposable and ties almost every binding,
 * subscription and interaction handler to it, so deactivation tears them down together. Change
 * sets from the view model's Editors and ScriptDocuments collections become editor windows and
 * dockable script document views. Execution-manager state drives the toolbar's execution panel and
 * the visibility of the undo, redo and debug buttons. Keyboard shortcuts from the hosting window
 * are routed into view-model commands, and view-model interactions are answered with dialogs and
 * window actions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AvalonDock;
using AvalonDock.Layout;
using AvalonDock.Themes;
using VALVINOR;
using VALVINOR.Engine;
using VALVINOR.Logic;
using VALVINOR.Logic.Steps.Collections;
using CodeContractor.FeatureManagement;
using DynamicData;
using DynamicData.Binding;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using ScrapingMaster;
using Splat;
using Studio.Api;
using Studio.CommandExecutors.RobotCreation;
using Studio.Core.Logic.Exceptions;
using Studio.Core.Logic.Helpers;
using Studio.Project;
using Studio.Project.Helpers;
using Studio.Project.Serialization;
using Studio.Project.Serialization.Packages;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Panels.Activities;
using Studio.ViewModels.ProjectScreen.Panels.Notifications;
using Studio.ViewModels.ProjectScreen.Tools.AdvancedSearch;
using Studio.Views.Gallery;
using Studio.Views.PackageManager;
using Studio.Views.ProjectScreen.Tools.AdvancedSearch;
using UI.Controls;
using UI.DataTemplateSelectors;
using UI.Pages.SchedulerPage.Controls.TreeView;
using UI.ToastNotification;
using OneOf;
using ReactiveUI.Wpf;
using Recorder;
using Studio.CommandExecutors.ExportImport;
using Studio.Commands;
using Studio.Core.Logic.SystemFoldersUtils;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate;
using Studio.Views;
using Studio.Views.Editors;
using Studio.Views.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools.CreateUserTemplate;
using UI;
using UI.Controls.MessageBoxes;
using UI.Dialogs;
using UI.Messages;
using UI.Toolbars.Interfaces;
using TemplateDesigner.Commands;
using ScrapingMaster.WPFControls.Dialogs;
using UI.Pages.ExecutionLogPage.Controls;
using Task = System.Threading.Tasks.Task;
using TemplateDesigner;

namespace Studio.Views.ProjectScreen
{
    /// <summary>
    /// Interaction logic for ProjectScreenView.xaml
    /// </summary>
    public partial class ProjectScreenView : ReactiveUserControl<ProjectScreenViewModel>
    {
        /// <summary>
        /// Called with the activation's disposable d; everything added to d is disposed on
        /// deactivation, so a later activation builds fresh bindings. Event handlers attached with
        /// += on dockManager are not added to d.
        /// </summary>
        private void HandleActivation(CompositeDisposable d)
        {
            // Keeps the latest CanExecute value of StartByStep in _canExecuteStartByStep so it can
            // be read synchronously from the field instead of through the observable.
            _ = ViewModel.StartByStep.CanExecute.Subscribe(canExecute => _canExecuteStartByStep = canExecute).DisposeWith(d);

            // Each panel binding below is one-way, from view model to view, and is re-evaluated
            // whenever the bound view-model property is replaced.
            this.OneWayBind(ViewModel, vm => vm.NotificationPanelViewModel, v => v.notificationPanelView.ViewModel).DisposeWith(d);

            // Switch drops the change set of a replaced Editors collection and follows the new
            // one. ObserveOn moves the Transform to the UI thread, because WPF Window objects must
            // be created on the dispatcher thread.
            this.WhenAnyValue(v => v.ViewModel.Editors)
                .Select(editors => editors.ToObservableChangeSet())
                .Switch()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Transform(editorVM =>
                {
                    // Each editor view model gets a new window that hosts its view, is centred on
                    // its owner and has a 600×300 minimum size. The window is created here but not
                    // shown.
                    var editorView = CreateEditorView(editorVM);
                    return new Window
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        ShowInTaskbar = true,
                        Title = editorVM.Name,
                        UseLayoutRounding = true,
                        MinWidth = 600,
                        MinHeight = 300,
                        Content = editorView
                    };
                })
                .Bind(out var editorWindows)
                .Subscribe()
                .DisposeWith(d);

            // editorWindows is the live collection kept in step by Bind; wrapping it exposes the
            // same windows through _editorWindows without allowing outside code to change the
            // list.
            _editorWindows = new ReadOnlyCollection<Window>(editorWindows);

            var documentNameChanged = this
                                      .WhenAnyValue(v => v.ViewModel.ActiveDocument, v => v.ViewModel.ActiveDocument.Name, (doc, name) => doc == null ? null : $"{name} - {BaseTitle}")
                                      .StartWith((string)null);

            // Builds the same kind of title from the project tree name, or null when there is no
            // project tree.
            var projectNameChanged = this
                                     .WhenAnyValue(v => v.ViewModel.ProjectTree, v => v.ViewModel.ProjectTree.Name, (project, name) => project == null ? null : $"{name} - {BaseTitle}")
                                     .StartWith((string)null);

            // The project title wins over the document title, which wins over BaseTitle. For
            // example, project "Demo" with document "Main" gives "Demo - BaseTitle"; with no
            // project it gives "Main - BaseTitle"; with neither it gives BaseTitle. Both inputs
            // start with null, so BaseTitle is emitted first.
            Observable.CombineLatest(documentNameChanged, projectNameChanged, (documentName, projectName) => projectName ?? documentName ?? BaseTitle)
                      .ObserveOnDispatcher()
                      .BindTo(this, v => v._currentWindow.Title)
                      .DisposeWith(d);

            // Each script document view model is wrapped in a ScriptDocumentView. OnItemAdded and
            // OnItemRemoved keep _scriptDocumentViews in step with the documents, so a removed
            // document's view is also removed from that list.
            this.WhenAnyValue(v => v.ViewModel.ScriptDocuments)
                .Select(documents => documents.ToObservableChangeSet())
                .Switch()
                .Transform(vm => new ScriptDocumentView { ViewModel = vm })
                .OnItemAdded(_scriptDocumentViews.Add)
                .OnItemRemoved(item => _scriptDocumentViews.Remove(item))
                .Bind(out var documentsSource)
                .Subscribe()
                .DisposeWith(d);

            // The dock manager shows the bound documentsSource collection, so adding or removing
            // script documents in the view model opens or closes dock documents.
            dockManager.DocumentsSource = documentsSource;

            // On deactivation the dock manager is detached from documentsSource, because that
            // collection is no longer updated once its subscription in d is disposed.
            Disposable
                .Create(
                    () => { dockManager.DocumentsSource = null; })
                .DisposeWith(d);

            var runtimeBindingsDisposable = new CompositeDisposable();
            // Every time the dock manager loads, the active document, if any, rebuilds its
            // breakpoint margin. The null-conditional call skips this when no document is active.
            dockManager.Loaded += (s, e) =>
            {
                ViewModel.ActiveDocument?.PopulateBreakpointMargin();
            };
            // runtimeBindingsDisposable is disposed when the dock manager unloads rather than when
            // the view deactivates.
            dockManager.Unloaded += (s, e) => { runtimeBindingsDisposable.Dispose(); };
            // When the dispatcher starts shutting down, the hosting window is allowed to close and
            // is closed. The cast requires the hosting window to be a MainWindow; any other window
            // type makes it throw.
            Dispatcher
                .Events()
                .ShutdownStarted
                .Subscribe(
                    _ =>
                    {
                        var window = (MainWindow)this.GetWindow();
                        window.CanClose = true;
                        window.Close();
                    })
                .DisposeWith(d);

            // Only documents whose content is a view for a ScriptDocumentViewModel with a view
            // model set reach OnDocumentClosing. Other dock documents close without passing
            // through it.
            Observable
                .FromEventPattern<DocumentClosingEventArgs>(handler => dockManager.DocumentClosing += handler, handler => dockManager.DocumentClosing -= handler)
                .Where(pattern => pattern.EventArgs.Document.Content is IViewFor<ScriptDocumentViewModel> { ViewModel: not null })
                .Subscribe(
                    OnDocumentClosing)
                .DisposeWith(d);

            // Ctrl+G is marked handled before the command runs, so the key is not also processed
            // by focused controls. The command path follows ViewModel.ActiveDocument, so the
            // current document's GoToStep is used.
            this.GetWindow()
                .Events()
                .KeyDown
                .Where(
                    e =>
                        e.KeyboardDevice.Modifiers == ModifierKeys.Control
                        && e.Key == Key.G)
                .Do(e => { e.Handled = true; })
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.GoToStep)
                .DisposeWith(d);

            // Ctrl+F uses its own KeyDown subscription, is marked handled in the same way, and
            // runs the view model's Search command.
            this.GetWindow()
                .Events()
                .KeyDown
                .Where(
                    e =>
                        e.KeyboardDevice.Modifiers == ModifierKeys.Control
                        && e.Key == Key.F)
                .Do(e => { e.Handled = true; })
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.ViewModel!.Search)
                .DisposeWith(d);
            // Ctrl+W passes the active document at the moment of the key press to
            // SaveDocumentCore. Unlike Ctrl+G and Ctrl+F, the event is not marked handled here.
            this.GetWindow()
                .Events()
                .KeyDown
                .Where(
                    e =>
                        e.KeyboardDevice.Modifiers == ModifierKeys.Control
                        && e.Key == Key.W)
                .Select(_ => ViewModel.ActiveDocument)
                .Subscribe(SaveDocumentCore)
                .DisposeWith(d);

            // When executing
            var visibilityWhenNotEditing = this.WhenAnyValue(
                                                   v => v.ViewModel.ActiveDocument,
                                                   v => v.ViewModel.ExecutionManager.IsExecuting,
                                                   (document, isExecuting) => BooleanToVisibility(document != null && !isExecuting))
                                               .ObserveOnDispatcher()
                                               .Replay(1)
                                               .RefCount();

            // Undo and Redo
            visibilityWhenNotEditing
                .BindTo(this, v => v.UndoButton.Visibility)
                .DisposeWith(d);
            // Replay(1).RefCount() lets the undo and redo bindings share one WhenAnyValue
            // subscription. The second subscriber immediately gets the last visibility, which
            // BooleanToVisibility derives from whether a document is active and not executing.
            visibilityWhenNotEditing
                .BindTo(this, v => v.RedoButton.Visibility)
                .DisposeWith(d);

            // Visible only while a document is active and execution is paused on a script
            // exception. The result is shared between the ignore and retry buttons in the same way
            // as the undo and redo visibility.
            var isExceptionToVisibility = this.WhenAnyValue(
                                                  v => v.ViewModel.ActiveDocument,
                                                  v => v.ViewModel.ExecutionManager.IsScriptExceptionAndPause,
                                                  (document, isException) => BooleanToVisibility(document != null && isException))
                                              .ObserveOnDispatcher()
                                              .Replay(1)
                                              .RefCount();

            // Both debug buttons show and hide together; their commands are bound further down.
            isExceptionToVisibility
                .BindTo(this, v => v.DebugIgnoreStepButton.Visibility)
                .DisposeWith(d);

            isExceptionToVisibility
                .BindTo(this, v => v.DebugRetryButton.Visibility)
                .DisposeWith(d);

            // Execution-panel bindings marshal to the dispatcher because execution-manager
            // properties may change off the UI thread.
            this.WhenAnyValue(v => v.ViewModel.ExecutionManager.IsExecuting)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.Toolbar.ExecutionPanel.IsRunning)
                .DisposeWith(d);

            // The panel's pause state simply mirrors ExecutionManager.IsPausing.
            this.WhenAnyValue(v => v.ViewModel.ExecutionManager.IsPausing)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.Toolbar.ExecutionPanel.IsPause)
                .DisposeWith(d);

            // Null script exceptions are filtered out, so when ScriptException returns to null the
            // panel keeps showing the last exception rather than being cleared.
            this.WhenAnyValue(v => v.ViewModel.ExecutionManager.ScriptException)
                .WhereNotNull()
                .Select(x => x.Exception)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.Toolbar.ExecutionPanel.ScriptException)
                .DisposeWith(d);

            // The command object is handed to the panel as-is; the binding is not marshalled to
            // the dispatcher.
            this.WhenAnyValue(v => v.ViewModel.NavigateToCurrentStep)
                .BindTo(this, v => v.Toolbar.ExecutionPanel.CurrentStepTitleClickCommand)
                .DisposeWith(d);

            // A null script name is skipped, so the panel keeps the previous script name in that
            // case.
            this.WhenAnyValue(v => v.ViewModel.ExecutionManager.Script.Name)
                .WhereNotNull()
                .ObserveOnDispatcher()
                .BindTo(this, v => v.Toolbar.ExecutionPanel.CurrentScript)
                .DisposeWith(d);

            // Sample emits at most one value per ExecutionPanelUpdateInterval, and only when
            // CurrentStep changed during that interval, which limits panel updates during fast
            // execution. currentStep is not shared, so each of the four subscriptions below runs
            // its own sampler.
            var currentStep = this.WhenAnyValue(v => v.ViewModel.ExecutionManager.CurrentStep)
                                  .Sample(ExecutionPanelUpdateInterval);
            // A step's Icon is preferred; when it is null, the image is built from ImageData
            // instead.
            currentStep.WhereNotNull()
                       .Select(step => step.Icon is not null ? ImageHelper.Create(step.Icon) : ImageHelper.Create(step.ImageData))
                       .ObserveOnDispatcher()
                       .BindTo(this, v => v.Toolbar.ExecutionPanel.CurrentStepImage)
                       .DisposeWith(d);

            // Choosing an entry in the step search box passes the selected item to
            // NavigateToStepFromSearchCommand; a cleared (null) selection does nothing.
            this.WhenAnyValue(x => x.StepSearchTextBox.SelectedItem)
                .WhereNotNull()
                .InvokeCommand(this, x => x.ViewModel!.NavigateToStepFromSearchCommand)
                .DisposeWith(d);

            // While the drop-down is open, this supplies an empty key stream that never emits, so
            // Enter presses are ignored.
            var dropDownOpened = this.WhenAnyValue(v => v.StepSearchTextBox.IsDropDownOpen)
                                     .Where(isOpen => isOpen)
                                     .Select(_ => Observable.Never<KeyEventArgs>());

            // While the drop-down is closed, the box's KeyDown is followed and Enter opens it;
            // once it is open, Switch moves to the never-emitting stream. Losing focus always
            // closes it. For example: Enter opens the list, a second Enter is ignored, focus
            // leaves and the list closes, then Enter works again.
            this.WhenAnyValue(v => v.StepSearchTextBox.IsDropDownOpen)
                .Where(isOpen => !isOpen)
                .Select(_ => StepSearchTextBox.Events().KeyDown)
                .Merge(dropDownOpened)
                .Switch()
                .Where(e => e.Key == Key.Enter)
                .Select(_ => true)
                .Merge(StepSearchTextBox.Events().LostFocus.Select(_ => false))
                .BindTo(this, v => v.StepSearchTextBox.IsDropDownOpen)
                .DisposeWith(d);

            // Shows the sampled step's title, taken from the same sampled stream as the image.
            currentStep.WhereNotNull()
                       .Select(step => step.Title)
                       .ObserveOnDispatcher()
                       .BindTo(this, v => v.Toolbar.ExecutionPanel.CurrentStepTitle)
                       .DisposeWith(d);

            // GlobalIndex is the step's position, shown as text beside the total.
            currentStep.WhereNotNull()
                       .Select(step => step.GlobalIndex.ToString())
                       .ObserveOnDispatcher()
                       .BindTo(this, v => v.Toolbar.ExecutionPanel.CurrentStepCounter)
                       .DisposeWith(d);

            // The total is recomputed from the step's RootStep on every sampled change, by
            // StepFlattenedChildsCount.
            currentStep.WhereNotNull()
                       .Select(step => StepFlattenedChildsCount(step.RootStep).ToString())
                       .ObserveOnDispatcher()
                       .BindTo(this, v => v.Toolbar.ExecutionPanel.TotalStepsCount)
                       .DisposeWith(d);

            // The search box lists the view model's StepList; choosing from it triggers the
            // navigation binding above.
            this.OneWayBind(ViewModel, vm => vm.StepList, v => v.StepSearchTextBox.ItemsSource)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ProjectTreePanelViewModel, v => v.ProjectTreePanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.StepPropertiesPanelViewModel, v => v.StepPropertiesPanelView.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ActivityPanelViewModel, v => v.ActivityPanel.ViewModel)
                .DisposeWith(d);

            // Tabs take their ContentId from the matching panel view models, which gives dock
            // anchorables identifiers that can be looked up by ContentId, as
            // GetLayoutAnchorableByContentId does below.
            this.OneWayBind(ViewModel, vm => vm.ScriptParametersPanelViewModel.ContentId, v => v.ScriptParamsTab.ContentId)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ScriptParametersPanelViewModel, v => v.ScriptParametersPanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.UserVariablesViewModel, v => v.ScriptUserVariablesPanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.UserVariablesViewModel.ContentId, v => v.ScriptUserVariablesTab.ContentId)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.VariablesPanelViewModel, v => v.VariablesTabPanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.SearchResultViewModel, v => v.SearchResultView.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.NamespacesPanelViewModel, v => v.namespacesTabPanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ErrorPanelViewModel, v => v.ErrorPanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.BreakpointsPanelViewModel, v => v.ScriptBreakpointPanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.LogPanelViewModel, v => v.LogPanelView.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ContextVariablesPanelViewModel, v => v.ContextVariablesPanel.ViewModel)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ContextVariablesPanelViewModel.ContentId, v => v.ContextTab.ContentId)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.WatchPanelViewModel.ContentId, v => v.WatchTab.ContentId)
                .DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.WatchPanelViewModel, v => v.WatchPanel.ViewModel)
                .DisposeWith(d);

            // BindCommand also drives each control's enabled state from the command's CanExecute.
            this.BindCommand(ViewModel, vm => vm.CreateVisualStudioProject, v => v.CreateTemplateVSProjectButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StartScript, v => v.StartScriptButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StartDebug, v => v.StartDebugButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.PauseExecution, v => v.PauseExecutionButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StopExecution, v => v.StopExecutionButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ContinueExecution, v => v.ContinueExecutionButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Undo, v => v.UndoButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Redo, v => v.RedoButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StartScreenRecorder, v => v.StartScreenRecorderMenuItem)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StartWebRecorder, v => v.StartWebRecorderMenuItem)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.RunScrapingDataMaster, v => v.RunScrapingMasterButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Search, v => v.SearchButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AnalyzeProject, v => v.AnalyzeProjectButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.OpenCatalog, v => v.OpenCatalogButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.OpenGit, v => v.OpenGitRepositoryButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.OpenProjectLog, v => v.OpenProjectLogButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StartProfiler, v => v.StartProfilerButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.StopProfiler, v => v.StopProfilerButton)
                .DisposeWith(d);
            // Retry and ignore are shown only through the exception visibility bound above.
            this.BindCommand(ViewModel, vm => vm.RetryStep, v => v.DebugRetryButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.IgnoreStep, v => v.DebugIgnoreStepButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.SaveAsTemplateCommand, v => v.createUserTemplateButton)
                .DisposeWith(d);

            // Publish().RefCount() shares one subscription to the window's KeyDown among the
            // modifier-filtered streams below. It connects when the first of them subscribes and
            // disconnects after the last is disposed.
            var windowKeyDown = this.GetWindow()
                                    .Events()
                                    .KeyDown
                                    .Publish()
                                    .RefCount();
            // Converts a key event to Unit for commands that take no parameter.
            Func<KeyEventArgs, Unit> toUnit = _ => Unit.Default;

            // The modifier test is an exact match, so for example Shift+F5 or Ctrl+Delete never
            // reach the keys in this group.
            var keyDownWithoutModifiers = windowKeyDown
                                          .Where(args => args.KeyboardDevice.Modifiers == ModifierKeys.None)
                                          .Publish()
                                          .RefCount();
            // InvokeCommand runs the command only when it can execute at the moment the key is
            // pressed.
            keyDownWithoutModifiers.Where(args => args.Key == Key.F5)
                                   .Select(toUnit)
                                   .InvokeCommand(this, x => x.ViewModel!.StartScript)
                                   .DisposeWith(d);
            keyDownWithoutModifiers.Where(args => args.Key == Key.F7)
                                   .Select(toUnit)
                                   .InvokeCommand(this, x => x.ViewModel!.StartDebug)
                                   .DisposeWith(d);
            // F9 toggles breakpoints through the current ActiveDocument's command, looked up
            // through the property path at the time of the key press.
            keyDownWithoutModifiers.Where(args => args.Key == Key.F9)
                                   .Select(toUnit)
                                   .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.ToggleStepsBreakpoints)
                                   .DisposeWith(d);
            keyDownWithoutModifiers.Where(args => args.Key == Key.F11)
                                   .Select(toUnit)
                                   .InvokeCommand(this, x => x.ViewModel!.NextStep)
                                   .DisposeWith(d);
            // Delete is taken from the window-level stream, so this runs on Delete presses
            // anywhere in the window that reach this handler, not only inside the document.
            keyDownWithoutModifiers.Where(args => args.Key == Key.Delete)
                                   .Select(toUnit)
                                   .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.Delete)
                                   .DisposeWith(d);

            // Only Ctrl on its own matches; Ctrl+Shift combinations fall through every shortcut in
            // this group.
            var keyDownWithControl = windowKeyDown
                                     .Where(args => args.KeyboardDevice.Modifiers == ModifierKeys.Control)
                                     .Publish()
                                     .RefCount();
            // CutOrCopy takes a bool: false copies (Ctrl+C and Ctrl+Insert), true cuts (Ctrl+X).
            keyDownWithControl.Where(args => args.Key == Key.C)
                              .Select(_ => false)
                              .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.CutOrCopy)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.Insert)
                              .Select(_ => false)
                              .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.CutOrCopy)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.X)
                              .Select(_ => true)
                              .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.CutOrCopy)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.P)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.PauseExecution)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.F5)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.PauseExecution)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.E)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.AnalyzeProject)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.L)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.OpenProjectLog)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.Z)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.Undo)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.Y)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.Redo)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.D)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.ToggleStepsEnabled)
                              .DisposeWith(d);
            keyDownWithControl.Where(args => args.Key == Key.F5)
                              .Select(toUnit)
                              .InvokeCommand(this, x => x.ViewModel!.ContinueExecution)
                              .DisposeWith(d);

            // Shift-only shortcuts: Shift+F5 stops execution and Shift+Insert pastes steps.
            var keyDownWithShift = windowKeyDown
                                   .Where(args => args.KeyboardDevice.Modifiers == ModifierKeys.Shift)
                                   .Publish()
                                   .RefCount();
            keyDownWithShift.Where(args => args.Key == Key.F5)
                            .Select(toUnit)
                            .InvokeCommand(this, x => x.ViewModel!.StopExecution)
                            .DisposeWith(d);
            keyDownWithShift.Where(args => args.Key == Key.Insert)
                            .Select(toUnit)
                            .InvokeCommand(this, x => x.ViewModel!.ActiveDocument.PasteSteps)
                            .DisposeWith(d);

            // Each BindInteraction registers a view-side handler that answers the named view-model
            // interaction while the view is active.
            this.BindInteraction(ViewModel, vm => vm.ShowMultipleFileSelectionDialog, ShowMultipleFileSelectionDialogHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowFileSavingDialog, ShowFileSavingDialogHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowVSProjectCreationDialogInteraction, ShowCreatingVSProjectHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.FileNotWritableError, FileNotWritableErrorHandler)
                .DisposeWith(d);
            // File-creation interactions are bound by a helper that returns one disposable for d.
            this.BindFileCreationInteraction(ViewModel)
                .DisposeWith(d);

            // Recorder
            this.BindInteraction(ViewModel, vm => vm.ShowExpressionArgumentsEditor, ShowExpressionArgumentsEditorHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowRecorder, ShowRecorderHandler)
                .DisposeWith(d);

            // The feature flag is read once per activation, so changing it takes effect only at
            // the next activation. Either way exactly one handler answers ShowScrapingMaster.
            if (RpaFeatureManager.Default.IsEnabled(Features.ProfileActivity))
                this.BindInteraction(ViewModel, vm => vm.ShowScrapingMaster, ShowScrapingMasterHandlerNew)
                    .DisposeWith(d);
            else
                this.BindInteraction(ViewModel, vm => vm.ShowScrapingMaster, ShowScrapingMasterHandler)
                    .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.ShowProfilerResults, ShowProfilerResultsHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.CollapseStudio, CollapseMainWindowHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.RestoreStudio, RestoreMainWindowHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.SaveChangesInClosingDocumentDialog, SaveChangesInClosingDocumentDialogHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.SaveChangesInScriptsAndProjectDialog, SaveChangesInCreateTemplateDialogHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowFileRenameDialog, RenameFileDialogHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowCreateUserTemplateDialog, ShowCreateUserTemplateDialogHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.ShowRestorePackageDialog, ShowRestorePackageHandler)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.SelectEditorInteraction, SelectEditorHandler)
                .DisposeWith(d);
            // Opens the advanced search dialog modally, owned by the hosting window, on the
            // main-thread scheduler. ShowDialog returns a bool?; only true counts as confirmed, so
            // a closed or cancelled dialog yields false.
            this.BindInteraction(ViewModel, vm => vm.ShowSearchDialog, (IInteractionContext<AdvancedSearchViewModel, bool> context) =>
            {
                    return Observable.Start(() =>
                    {
                        var searchDialog = new AdvancedSearchView() { ViewModel = context.Input, Owner = this.GetWindow() };
                        context.SetOutput(searchDialog.ShowDialog() == true);
                    }, RxApp.MainThreadScheduler);
                })
                .DisposeWith(d);
            // Selects the dock anchorable whose ContentId matches SearchResultViewModel.ContentId,
            // so the search results panel comes to the front. The selection happens synchronously
            // before the interaction's output is set.
            this.BindInteraction(ViewModel, vm => vm.SetActivePanelResult, (IInteractionContext<Unit, Unit> interaction) => {
                    GetLayoutAnchorableByContentId(ViewModel!.SearchResultViewModel.ContentId).IsSelected = true;

                return Observable.Start(() => interaction.SetOutput(Unit.Default), RxApp.MainThreadScheduler);
                })
                .DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.ShowGitDialog, ShowGitHandler)
                .DisposeWith(d);

            // Each Bind is two-way between a view-model visibility flag and a button's IsPinned,
            // so pinning or unpinning a button in the toolbar writes back to the view model.
            this.Bind(ViewModel, vm => vm.IsRecorderButtonVisible, v => v.RecorderButton.IsPinned)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.IsRunScrapingMasterButtonVisible, v => v.RunScrapingMasterButton.IsPinned)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.IsAnalyzeProjectButtonVisible, v => v.AnalyzeProjectButton.IsPinned)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.IsOpenCatalogButtonVisible, v => v.OpenCatalogButton.IsPinned)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.IsOpenProjectLogButtonVisible, v => v.OpenProjectLogButton.IsPinned)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.IsOpenGitRepositoryButtonVisible, v => v.OpenGitRepositoryButton.IsPinned)
                .DisposeWith(d);
            
            // Both profiler buttons share IsProfilerButtonVisible, so pinning or unpinning either
            // one changes the flag, and therefore the other button too.
            this.Bind(ViewModel, vm => vm.IsProfilerButtonVisible, v => v.StartProfilerButton.IsPinned)
                .DisposeWith(d);
            
            this.Bind(ViewModel, vm => vm.IsProfilerButtonVisible, v => v.StopProfilerButton.IsPinned)
                .DisposeWith(d);
            
            // Last binding of the activation; the template button's pin state follows
            // IsCreateUserTemplateButtonVisible and is disposed with d like the rest.
            this.Bind(ViewModel, vm => vm.IsCreateUserTemplateButtonVisible, v => v.createUserTemplateButton.IsPinned)
                .DisposeWith(d);
        }
    }
}
