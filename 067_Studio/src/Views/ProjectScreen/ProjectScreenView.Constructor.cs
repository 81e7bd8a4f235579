/*
 * Ties the project screen's docking layout to its view model. Each time the dock manager loads,
 * the saved layout is restored and a fresh set of reactive bindings is built. These keep the
 * active document in sync in both directions, show or hide panels by validity, and keep panel
 * titles up to date with counts or a dirty marker. On unload the layout is saved and the bindings
 * are disposed, unless a reset to the default layout is underway. At dispatcher shutdown the
 * layout is saved and the load and unload handlers are detached. Two interaction handlers turn a
 * Yes/No/Cancel message box into true/false/null, and a command handler starts step-by-step
 * execution.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using AvalonDock.Layout;
using VALVINOR.Logic;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen;
using UI.Windows;

namespace Studio.Views.ProjectScreen
{
    public partial class ProjectScreenView : ReactiveUserControl<ProjectScreenViewModel>
    {
        public ProjectScreenView()
        {
            InitializeComponent();
            this.WhenActivated(HandleActivation);

            // Holds every binding made in the Loaded handler; both local functions capture this
            // variable, so the new instance assigned on each load is the one Unloaded later
            // disposes.
            var runtimeBindingsDisposable = new CompositeDisposable();

            void OnDockManagerLoaded(object s, EventArgs e)
            {
                // WPF can raise Loaded more than once for the same control, and the reset path in
                // Unloaded returns without disposing, so the previous bindings are dropped here
                // before new ones are made to avoid duplicate subscriptions.
                runtimeBindingsDisposable.Dispose();
                runtimeBindingsDisposable = new CompositeDisposable();

                try
                {
                    // If the saved layout cannot be read, the error and exception text are shown,
                    // and the finally block still builds bindings against whatever layout the dock
                    // manager now holds.
                    ViewModel.LayoutSerializer.DeserializeLayout(dockManager);
                }
                catch (Exception exception)
                {
                    MessageBoxes.ShowError(MessageBoxButton.OK, $"{Messages.MessageBox_LayoutFileCorrupted_Message}\n\n{exception}", Messages.MessageBox_LayoutFileCorrupted_Caption);
                }
                finally
                {
                    // Runs a layout pass so the restored elements are in place before the lookups
                    // below walk the layout tree.
                    dockManager.UpdateLayout();

                    // View model to dock: a non-null active document is matched to its layout
                    // content, and if one is found it is activated and selected; documents with no
                    // matching content are skipped.
                    this.WhenAnyValue(v => v.ViewModel.ActiveDocument)
                        .WhereNotNull()
                        .Select(viewModel => FindLayoutContent(dockManager.Layout, viewModel))
                        .WhereNotNull()
                        .Subscribe(layoutContent =>
                        {
                            layoutContent.IsActive = true;
                            layoutContent.IsSelected = true;
                        })
                        .DisposeWith(runtimeBindingsDisposable);

                    // Dock to view model: only active content that is a ScriptDocumentView with a
                    // non-null view model is written back, so activating a tool panel leaves
                    // ActiveDocument unchanged.
                    this.WhenAnyValue(v => v.dockManager.ActiveContent)
                        .OfType<ScriptDocumentView>()
                        .Select(view => view.ViewModel)
                        .WhereNotNull()
                        .BindTo(this, v => v.ViewModel.ActiveDocument)
                        .DisposeWith(runtimeBindingsDisposable);

                    // Appends " *" to the project tree title while the tree is dirty. The target
                    // anchorable is looked up once, when the binding is made, so it is the one
                    // present right after deserialization.
                    ViewModel.WhenAnyValue(vm => vm.ProjectTreePanelViewModel.ProjectTree.IsDirty)
                        .ObserveOnDispatcher()
                        .Select(isDirty => isDirty ? UIElements.ProjectWindow_TitleProject + " *" : UIElements.ProjectWindow_TitleProject)
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.ProjectTreePanelViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    // Validity decides whether the panel is shown; the ContentId is read again
                    // each time a value arrives.
                    this.WhenAnyValue(v => v.ViewModel.ContextVariablesPanelViewModel.IsValid)
                        .ObserveOnDispatcher()
                        .Subscribe(isValid => ShowPanelByContentId(ViewModel.ContextVariablesPanelViewModel.ContentId, isValid))
                        .DisposeWith(runtimeBindingsDisposable);

                    this.WhenAnyValue(v => v.ViewModel.WatchPanelViewModel.IsValid)
                        .ObserveOnDispatcher()
                        .Subscribe(isValid => ShowPanelByContentId(ViewModel.WatchPanelViewModel.ContentId, isValid))
                        .DisposeWith(runtimeBindingsDisposable);

                    // Same title pattern as the panels below: the count observed on the view model
                    // is passed through ApplyCount with the panel's base title, and the result is
                    // marshalled to the UI thread before being written into the anchorable's
                    // Title.
                    this.WhenAnyValue(v => v.ViewModel.ScriptParametersPanelViewModel.ParametersCount)
                        .ObserveOnDispatcher()
                        .Select(count => ApplyCount(UIElements.ProjectWindow_TitleParams, count))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.ScriptParametersPanelViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    this.WhenAnyValue(v => v.ViewModel.UserVariablesViewModel.UserVariables.Count)
                        .ObserveOnDispatcher()
                        .Select(count => ApplyCount(UIElements.ProjectWindow_UserVariables_Title, count))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.UserVariablesViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    this.WhenAnyValue(v => v.ViewModel.VariablesPanelViewModel.Variables.Count)
                        .ObserveOnDispatcher()
                        .Select(count => ApplyCount(UIElements.ProjectWindow_TitleVariables, count))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.VariablesPanelViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    this.WhenAnyValue(v => v.ViewModel.ErrorPanelViewModel.Exceptions.Count)
                        .ObserveOnDispatcher()
                        .Select(count => ApplyCount(UIElements.ProjectWindow_TitleErrors, count))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.ErrorPanelViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    this.WhenAnyValue(v => v.ViewModel.BreakpointsPanelViewModel.BreakpointsCount)
                        .ObserveOnDispatcher()
                        .Select(count => ApplyCount(UIElements.ProjectWindow_TitleBreakpoints, count))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.BreakpointsPanelViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    this.WhenAnyValue(v => v.ViewModel.SearchResultViewModel.ResultsFound)
                        .ObserveOnDispatcher()
                        .Select(totalCount => ApplyCount(UIElements.ProjectScreenView_SearchResultView, totalCount))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.SearchResultViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    // The context variables panel has two bindings, visibility by validity above
                    // and its count-based title here.
                    this.WhenAnyValue(v => v.ViewModel.ContextVariablesPanelViewModel.Variables.Count)
                        .ObserveOnDispatcher()
                        .Select(count => ApplyCount(UIElements.ProjectWindow_TitleContext, count))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.ContextVariablesPanelViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    this.WhenAnyValue(v => v.ViewModel.WatchPanelViewModel.Items.Count)
                        .ObserveOnDispatcher()
                        .Select(count => ApplyCount(UIElements.ProjectWindow_TitleWatch, count))
                        .BindTo(GetLayoutAnchorableByContentId(ViewModel.WatchPanelViewModel.ContentId), layoutAnchorable => layoutAnchorable.Title)
                        .DisposeWith(runtimeBindingsDisposable);

                    // Runs after deserialization because the restored layout holds new elements.
                    // Panes get a dock minimum width, anchorables get an auto-hide minimum width,
                    // and other elements are left as they are.
                    foreach (var element in dockManager.Layout.Descendents())
                    {
                        if (element is LayoutAnchorablePane pane)
                        {
                            pane.DockMinWidth = AvalonDockPanelMinWidth;
                        }
                        else if (element is LayoutAnchorable anchorable)
                        {
                            anchorable.AutoHideMinWidth = AvalonDockPanelMinWidth;
                        }
                    }
                }
            }

            void OnDockManagerUnloaded(object s, EventArgs e)
            {
                // During a reset to the default layout the flag is cleared and nothing is saved,
                // so the current layout does not overwrite the reset. The bindings stay alive
                // until the next Loaded disposes them.
                if (ViewModel.LayoutSerializer.IsResettingToDefaultLayout)
                {
                    ViewModel.LayoutSerializer.IsResettingToDefaultLayout = false;
                    return;
                }

                ViewModel.LayoutSerializer.SerializeLayout(dockManager);
                runtimeBindingsDisposable.Dispose();
            }

            // Named local functions are used instead of lambdas so the same delegates can be
            // removed at shutdown.
            dockManager.Loaded += OnDockManagerLoaded;
            dockManager.Unloaded += OnDockManagerUnloaded;

            // At shutdown the layout is saved whatever the reset flag says, and the dock handlers
            // are detached so a later Unloaded does not save again.
            Dispatcher.Events()
                .ShutdownStarted
                .Subscribe(_ =>
                {
                    ViewModel.LayoutSerializer.SerializeLayout(dockManager);
                    dockManager.Loaded -= OnDockManagerLoaded;
                    dockManager.Unloaded -= OnDockManagerUnloaded;
                });
        }

        /// <summary>
        /// Asks whether to save the document named by the interaction input. Yes gives true, No
        /// gives false and Cancel gives null. Dispatcher.Invoke runs synchronously on the UI
        /// thread, so the output is set before this method returns; any other box result throws.
        /// </summary>
        private void HandleDocumentClosing(InteractionContext<string, bool?> interaction)
        {
            Dispatcher.Invoke(() =>
            {
                var result = MessageBoxes.Show(Window.GetWindow(this), string.Format(Messages.MessageBox_DocumentClosing, interaction.Input), UIElements.MessageBoxes_ConfirmAction, MessageBoxButton.YesNoCancel);

                interaction.SetOutput(result switch
                {
                    MessageBoxResult.Yes => true,
                    MessageBoxResult.No => false,
                    MessageBoxResult.Cancel => null,
                    _ => throw new Exception()
                });
            });
        }

        /// <summary>
        /// Same Yes/No/Cancel to true/false/null mapping as document closing, with a fixed message
        /// about both the script and the project, and no input to format.
        /// </summary>
        private void HandleSaveChanges(InteractionContext<Unit, bool?> interaction)
        {
            Dispatcher.Invoke(() =>
            {
                var result = MessageBoxes.Show(Window.GetWindow(this), Messages.MessageBox_SaveChanges_ScriptAndProject, UIElements.MessageBoxes_ConfirmAction, MessageBoxButton.YesNoCancel);

                interaction.SetOutput(result switch
                {
                    MessageBoxResult.Yes => true,
                    MessageBoxResult.No => false,
                    MessageBoxResult.Cancel => null,
                    _ => throw new Exception()
                });
            });
        }
        
        /// <summary>
        /// Awaiting the observable from Execute waits for the command to finish. The parameter is
        /// cast with as, so a parameter that is not an ExecutableStep reaches the command as null.
        /// </summary>
        private async void OnExecuteCommandByStepKeyDown(object sender, ExecutedRoutedEventArgs e)
        {
            await ViewModel.StartByStep.Execute(e.Parameter as ExecutableStep);
        }
    }
}
