using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AvalonDock.Layout;
using VALVINOR;
using VALVINOR.Extensions;
using VALVINOR.Logic;
using DynamicData;
using DynamicData.Binding;
using KeyboardLayouts;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Recorder;
using Recorder.Recorders;
using Splat;
using Studio.Assistive;
using Studio.Definitions;
using Studio.Extensions;
using Studio.Helpers;
using Studio.LocalizationUI;
using Studio.Masters.ScrapingDataMaster;
using Studio.Project.Helpers;
using Studio.Project.Models;
using Studio.ToolbarStructures;
using Studio.ViewModels;
using Studio.ViewModels.CreateProject;
using Studio.ViewModels.CreateProject.Initialization;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.ViewModels.ProjectScreen.Tools.CreateUserTemplate;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using Studio.ViewModels.ProjectSettings.Tools;
using Studio.Views.Editors;
using Studio.Views.GitScreen;
using Studio.Views.ProjectScreen;
using Studio.Views.ProjectScreen.Panels;
using Studio.Views.ProjectScreen.Panels.Notifications;
using Studio.Views.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools.CreateTemplate;
using Studio.Views.ProjectScreen.Tools.DependencyManager;
using Studio.Views.ProjectScreen.Tools.InstallPackages;
using Studio.Views.ProjectScreen.Tools.RepositorySearch;
using Studio.Views.Stepshot;
using Studio.Views.Wizard;
using Studio.Windows;
using UI;
using UI.Controls;
using UI.Elements.Searches;
using UI.Input;
using UI.Windows;

namespace Studio.Views.ProjectScreen
{
    public partial class ProjectScreenView
    {
        private const double AvalonDockPanelMinWidth = 200;

        private readonly IScriptDocumentViewCollection _scriptDocumentViews = Locator.Current.GetRequiredService<IScriptDocumentViewCollection>();
        private ReadOnlyCollection<Window>? _editorWindows;
        private bool _canExecuteStartByStep;

        private string BaseTitle => WindowsTitleExtensions.BaseTitle;

        /// <summary>
        /// Falls back to the application's main window when this view is not yet, or no longer,
        /// hosted in a window.
        /// </summary>
        private Window _currentWindow => Window.GetWindow(this) ?? Application.Current.MainWindow;

#if PROJECTSCREENVIEW_OLD_CONSTRUCTOR
        // An older version of the constructor; ProjectScreenView.Constructor.cs holds the one that is built (with
        // HandleActivation in ProjectScreenView.Activation.cs).
        public ProjectScreenView()
        {
            _scriptDocumentViews = Locator.Current.GetRequiredService<IScriptDocumentViewCollection>();

            InitializeComponent();

            this.WhenActivated(d =>
            {
                // File system watchers are re-applied every time the project catalog changes, so
                // they always follow the current project folder.
                d(ViewModel!.Updater.Where(message => message.PropertyName == nameof(ProjectScreenViewModel.Catalog))
                   .Subscribe(message => ApplyFileSystemWatchers(ViewModel.Catalog)));

                d(CreateDockPanelAnimation());

                // Re-evaluated whenever any of the three values changes. The update check runs
                // only when there is at least one package, repository monitoring is enabled and
                // the project has been checked.
                d(this.WhenAnyValue(v => v.ViewModel!.PackageUpdateManager.Packages, v => v.ViewModel!.Settings.ProjectSettingsBase, v => v.ViewModel!.PackageUpdateManager.ProjectChecked)
                      .Where(x => x is { Item1.Count: > 0, Item2.UseMonitorRepositoryUpdates: true, Item3: true })
                      .SelectUnit()
                      .InvokeReactiveCommand(ViewModel.ProjectMonitorPackageUpdatesCommand));

                d(ViewModel!.RegisterFileNotWritableError.RegisterHandler(FileNotWritableErrorHandler));
                d(ViewModel!.RegisterCreateVisualStudioProject.RegisterHandler(ShowCreatingVSProjectHandler));

                // Messages
                d(ViewModel!.messageBus.OfType<DocumentSelectMessage>().Select(m => m.ViewModel).Subscribe(OnDocumentSelectMessage));
                d(ViewModel.messageBus.OfType<SelectAppMessage>().Subscribe(_ => SelectTopPanelTabItem(ProjectTreeTab)));
                d(ViewModel.messageBus.OfType<SelectStepMessage>().Subscribe(_ => BringStepIntoView()));
                d(ViewModel!.RegisterSelectActivity.RegisterHandler(context =>
                {
                    SelectTopPanelTabItem(ProjectTreeTab);
                    
                    if (context.Input!.IsSelected) ActivateActivity(context.Input);
                    
                    context.SetOutput(Unit.Default);
                }));
                d(ViewModel.messageBus.OfType<SelectErrorListTabMessage>().Subscribe(_ => ErrorTab.IsSelected = true));
                d(ViewModel!.RegisterFileSelectTextEditor.RegisterHandler(context =>
                {
                    Document documentVM = context.Input;

                    // A document with a version above zero is selected by its tab title,
                    // "Core_File" text plus the file name, through the message bus. In that case
                    // no new dock content is opened.
                    if (documentVM.DocVersion > 0)
                    {
                        string fileTab = ViewModel.Messages["Core_File"] + " " + Path.GetFileName(documentVM.FilePath);
                        messageBus.Send(new DocumentSelectMessage(fileTab));
                        context.SetOutput(Unit.Default);
                        return;
                    }

                    // Opens a new dock content for a document, makes it the selected one, then
                    // brings the project tree tab forward.
                    AvalonDockLayoutContent avalonDockLayoutContent = OpenDocumentInAvalonDock(documentVM);

                    SelectOpenDocument(avalonDockLayoutContent);
                    SelectTopPanelTabItem(ProjectTreeTab);

                    context.SetOutput(Unit.Default);
                }));
                d(ViewModel!.RegisterExpressionArgumentsEditor.RegisterHandler(ShowExpressionArgumentsEditorHandler));
                d(ViewModel!.RegisterCreateActivity.RegisterHandler(SaveChangesInCreateTemplateDialogHandler));
                d(ViewModel.RegisterSelectDirectoryHandler());
                
                d(ViewModel!.RegisterCreateProcess.RegisterHandler(SaveChangesInCreateTemplateDialogHandler));

                d(ViewModel!.RegisterShowMultipleFilenameDialog.RegisterHandler(ShowMultipleFileSelectionDialogHandler));
                d(ViewModel!.RegisterSaveFileDialog.RegisterHandler(ShowFileSavingDialogHandler));
                d(ViewModel!.RegisterShowWizardView.RegisterHandler(OpenWizardViewModelHandler));
                d(ViewModel!.RegisterShowRestorePackage.RegisterHandler(ShowRestorePackageHandler));

                d(ViewModel!.RegisterShowRecorder.RegisterHandler(ShowRecorderHandler));
                d(ViewModel!.RegisterShowScrapingMaster.RegisterHandler(ShowScrapingMasterHandler));
                d(ViewModel!.RegisterShowStepshot.RegisterHandler(OpenStepshotViewModelHandler));

                d(ViewModel.RegisterSelect<AbstractStep>());
                d(ViewModel.RegisterSelect<int>());
                d(ViewModel!.RegisterSelect<BreakpointCollection>());

                d(ViewModel.RegisterAction<Unit>(() =>
                {
                    ScriptBreakpointPanel.BreakpointsPanelList.UpdateLayout();
                    ScriptBreakpointPanel.BreakpointsToggleButton.UpdateLayout();
                }));

                d(ViewModel.RegisterAction<DebugInformation>(c => { ErrorPanel.PushAnalyzerErrors(c); }));

                // Yields once, so an awaiting caller resumes asynchronously instead of inline.
                d(ViewModel!.RegisterAsyncAction<Unit>(async _ => await Task.Yield()));

                d(ViewModel.SubscribeKeyboardLayoutUpdates());

                // Commands
                d(ViewModel.ReloadAllDocuments.RegisterHandler(context =>
                {
                    // Deselect all
                    DeselectTopPanelTabItems();

                    // Select documents
                    foreach (Document doc in ViewModel.OpenedDocuments)
                    {
                        // Only documents that are currently selected are reopened. The rest are
                        // left as they are.
                        if (doc.IsSelected is false)
                            continue;

                        // Order matters here. The new dock content is opened first, then the old
                        // selection flag is cleared and a script document is closed. Only after
                        // that is the new content selected.
                        AvalonDockLayoutContent avalonDockLayoutContent = OpenDocumentInAvalonDock(doc);

                        doc.IsSelected = false;

                        if (doc is ScriptDocumentViewModel projectScreenViewModel)
                            projectScreenViewModel.CloseCommand.Execute().Subscribe();

                        avalonDockLayoutContent.IsSelected = true;
                        SelectTopPanelTabItem(ProjectTreeTab);
                    }

                    context.SetOutput(Unit.Default);
                }));
                d(ViewModel.RegisterShowProfilerResults());
                d(ViewModel!.RegisterCollapseMainWindow.RegisterHandler(CollapseMainWindowHandler));
                d(ViewModel!.RegisterShowGit.RegisterHandler(ShowGitHandler));

                // Panels           
                d(ErrorPanel.ClearErrors.RegisterHandler(context =>
                {
                    ViewModel.ClearErrors.Execute().Subscribe();
                    context.SetOutput(Unit.Default);
                }));
                d(ViewModel.RegisterSaveChangesClosingDocument.RegisterHandler(SaveChangesInClosingDocumentDialogHandler));
                d(ViewModel.RegisterSelectEditorCommand.RegisterHandler(SelectEditorHandler));
            });
        }
#endif

        /// <summary>
        /// The null-forgiving resolve means a view model with no registered view yields a null
        /// here. The assignment on the next line then throws.
        /// </summary>
        public static IViewFor CreateEditorView(IEditorViewModel editorVM)
        {
            IViewFor scriptEditorView = ViewLocator.Current.ResolveView(editorVM)!;
            scriptEditorView.ViewModel = editorVM;
            return scriptEditorView;
        }

        #region IObservable<Unit> handlers

        private IObservable<Unit> ShowMultipleFileSelectionDialogHandler(IInteractionContext<Unit, string[]?> interaction)
        {
            var dialog = new VistaOpenFileDialog
            {
                Filter = Studio.LocalizationUI.UIElements.OpenFileDialog_Filter,
                Multiselect = true,
                InitialDirectory = ViewModel!.Catalog
            };

            // ShowDialog returns bool?, so only an explicit true gives file names. A cancel or
            // close gives null.
            interaction.SetOutput(dialog.ShowDialog(this.GetWindow()) == true ? dialog.FileNames : null);
            return Observable.Return(Unit.Default);
        }

        private IObservable<Unit> ShowFileSavingDialogHandler(IInteractionContext<Unit, string?> interaction)
        {
            var dialog = new SaveFileDialog
            {
                Title = Studio.LocalizationUI.UIElements.ProjectWindow_SaveAsTitle,
                Filter = Studio.LocalizationUI.UIElements.SaveFileDialog_Evvivio_Filter,
                InitialDirectory = ViewModel!.Catalog
            };

            interaction.SetOutput(dialog.ShowDialog(this.GetWindow()) == true ? dialog.FileName : null);

            return Observable.Return(Unit.Default);
        }

        private IObservable<Unit> ShowCreatingVSProjectHandler(IInteractionContext<CreateVSProjectViewModel, Unit> interaction)
        {
            // Dialogs run on the main thread scheduler because WPF windows must be created and
            // shown on the dispatcher thread. The output is set only after the modal window
            // closes.
            return Observable.Start(() =>
            {
                var visualStudioWindow = new CreateVSProjectView
                {
                    Title = Studio.LocalizationUI.UIElements.CreateVisualStudioWindow_Title,
                    ViewModel = interaction.Input
                };
                visualStudioWindow.ShowDialog();
                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> FileNotWritableErrorHandler(IInteractionContext<Unit, Unit> interaction)
        {
            return Observable.Start(() =>
            {
                MessageBoxes.ShowError(this.GetWindow(), Studio.LocalizationUI.Messages.MessageBox_FileIsNotWritable, Studio.LocalizationUI.Messages.MessageBox_FileIsNotWritable_Caption, "");
                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> ShowExpressionArgumentsEditorHandler(IInteractionContext<ExpressionArgumentsEditorViewModel, bool?> interaction)
        {
            return Observable.Start(() =>
            {
                var window = new Window
                {
                    Owner = Window.GetWindow(this),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Content = new ExpressionArgumentsEditorView
                    {
                        ViewModel = interaction.Input
                    },
                    ShowInTaskbar = false,
                    Width = 800,
                    Height = 500
                };

                bool? result = window.ShowDialog();

                interaction.SetOutput(result);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> ShowRecorderHandler(IInteractionContext<RecorderMode, IEnumerable<AbstractStep>?> interaction)
        {
            // Any mode other than Screen or Web throws before a window is created.
            IRecorder recorder = interaction.Input switch
            {
                RecorderMode.Screen => new ScreenRecorder(),
                RecorderMode.Web => new global::Recorder.Recorders.WebRecorder(),
                _ => throw new InvalidOperationException($"Unknown recorder mode: '{interaction.Input}'."),
            };

            // The recorder window is built when the handler is invoked. It is shown only when the
            // returned observable runs.
            var recorderWindow = new RecorderWindow(recorder)
            {
                Topmost = true,
                Owner = this.GetWindow(),
            };

            return Observable.Start(() =>
            {
                recorderWindow.ShowDialog();
                interaction.SetOutput(recorderWindow.Result);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Task> ShowScrapingMasterHandlerNew(IInteractionContext<Unit, (string?, AbstractStep?)> interaction)
        {
            Window currentWindow = this.GetWindow();
            // The main window is minimized while the wizard is open. It is restored to Normal
            // after the dialog closes, whatever its earlier state was.
            currentWindow.WindowState = WindowState.Minimized;

            // The element of this observable is the task returned by the async lambda. The lambda
            // contains no await, so the dialog and the output run synchronously on the main
            // thread.
            return Observable.Start(new Func<Task>(async () =>
            {
                var masterWindow = new ScrapingDataMasterNew
                {
                    Owner = currentWindow,
                    Topmost = true,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    WindowStyle = WindowStyle.ThreeDBorderWindow
                };

                masterWindow.ShowDialog();

                currentWindow.WindowState = WindowState.Normal;

                interaction.SetOutput((masterWindow.XmlString, masterWindow.AbstractStep));
            }), RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> ShowScrapingMasterHandler(IInteractionContext<Unit, (string?, AbstractStep?)> interaction)
        {
            // The window is minimized as soon as the handler is invoked, before the wizard window
            // is even shown.
            Window currentWindow = this.GetWindow();
            currentWindow.WindowState = WindowState.Minimized;

            var masterWindow = new ScrapingDataMaster
            {
                Owner = currentWindow,
                Topmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                WindowStyle = WindowStyle.ThreeDBorderWindow
            };

            return Observable.Start(() =>
            {
                masterWindow.ShowDialog();

                currentWindow.WindowState = WindowState.Normal;

                // XmlString and AbstractStep are read after the dialog closes. Either may be null.
                interaction.SetOutput((masterWindow.XmlString, masterWindow.AbstractStep));
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> ShowProfilerResultsHandler(IInteractionContext<ProfilingControlViewModel, Unit> interaction)
        {
            return Observable.Start(() =>
            {
                var profilingControlView = new ProfilingControlView{ ViewModel = interaction.Input };
                
                // The title includes the current time, so several profiler result windows opened
                // in turn can be told apart.
                profilingControlView.Title = string.Format(UIElements.Controls_ProfilingControl_Title, DateTime.Now.ToString());
                profilingControlView.Owner = this.GetWindow();
                profilingControlView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                profilingControlView.Height = 600;
                profilingControlView.SizeToContent = SizeToContent.Width;
                profilingControlView.ResizeMode = ResizeMode.CanResizeWithGrip;
                profilingControlView.ShowInTaskbar = true;
                
                profilingControlView.ViewModel!.ParentProjectScreen = ViewModel;

                // The window is non-modal, so the output is set right away rather than when the
                // window closes.
                profilingControlView.Show();
                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> CollapseMainWindowHandler(IInteractionContext<Unit, Unit> interaction)
        {
            return Observable.Start(() =>
            {
                Application.Current.MainWindow!.WindowState = WindowState.Minimized;
                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> RestoreMainWindowHandler(IInteractionContext<Unit, Unit> interaction)
        {
            return Observable.Start(() =>
            {
                // Only a minimized main window is restored and activated. In any other state the
                // window is left alone.
                if (Application.Current.MainWindow!.WindowState == WindowState.Minimized)
                {
                    Application.Current.MainWindow!.WindowState = WindowState.Normal;
                    Application.Current.MainWindow!.Activate();
                }

                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> SaveChangesInClosingDocumentDialogHandler(IInteractionContext<string, bool?> interaction)
        {
            return Observable.Start(() =>
            {
                SavingChangesView savingChangesView = new()
                {
                    ViewModel = new SavingChangesViewModel(interaction.Input),
                    Owner = Application.Current.MainWindow,
                    Width = 600,
                    Height = 325,
                    SizeToContent = SizeToContent.Height,
                    ResizeMode = ResizeMode.NoResize
                };

                interaction.SetOutput(savingChangesView.ShowDialog());
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> SaveChangesInCreateTemplateDialogHandler(IInteractionContext<Unit, bool?> interaction)
        {
            return Observable.Start(() =>
            {
                SavingChangesView savingChangesView = new()
                {
                    ViewModel = new SavingChangesViewModel(Locator.Current.GetRequiredService<System.IO.Abstractions.IFileSystem>().Path.GetFileName(ViewModel!.OriginalFilePath)),
                    Owner = Application.Current.MainWindow,
                    Width = 600,
                    Height = 325,
                    SizeToContent = SizeToContent.Height,
                    ResizeMode = ResizeMode.NoResize
                };

                interaction.SetOutput(savingChangesView.ShowDialog());
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> RenameFileDialogHandler(IInteractionContext<RenameFileViewModel, bool> interaction)
        {
            return Observable.Start(() =>
            {
                var viewModel = interaction.Input;
                // The result is true only on an explicit true from the dialog. False or null
                // becomes false.
                bool result = new RenameFileView
                {
                    ViewModel = viewModel,
                    SizeToContent = SizeToContent.Height,
                    Width = 500,
                    Title = viewModel.IsScript ? Studio.LocalizationUI.UIElements.RenameScriptView_Title : Studio.LocalizationUI.UIElements.RenameFileView_Title
                }.ShowDialog() == true;

                interaction.SetOutput(result);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> ShowCreateUserTemplateDialogHandler(IInteractionContext<ICreateUserTemplateViewModel, bool> interaction)
        {
            return Observable.Start(() =>
            {
                Window? currentWindow = this.GetWindow();
                MainWindow? mainWindow = currentWindow as MainWindow;

                // Only the two known template view model types open a dialog. Any other input
                // returns false without showing anything.
                bool result = false;
                if(interaction.Input is CreateUserTemplateViewModel createTemplateViewModel)
                {
                    CreateUserTemplateView createTemplateView = new CreateUserTemplateView()
                    {
                        ViewModel = createTemplateViewModel,
                        Owner = currentWindow
                    };

                    using IDisposable? blur = mainWindow?.BlurContent();
                    result = createTemplateView.ShowDialog() == true;
                }
                else if(interaction.Input is CreateUserTemplateViewModelNew createTemplateViewModelNew)
                {
                    CreateUserTemplateViewNew createTemplateViewNew = new CreateUserTemplateViewNew()
                    {
                        ViewModel = createTemplateViewModelNew,
                        Owner = currentWindow
                    };

                    using IDisposable? blur = mainWindow?.BlurContent();
                    result = createTemplateViewNew.ShowDialog() == true;
                }
                

                interaction.SetOutput(result);
            }, RxApp.MainThreadScheduler);
        }

        private IObservable<Unit> SelectEditorHandler(IInteractionContext<IEditorViewModel, Unit> interaction)
        {
            return Observable.Start(() =>
            {
                IEditorViewModel editorVM = interaction.Input;
                // Requires _editorWindows to be assigned before this handler runs. A window
                // matches when its content's view model equals the input by
                // EditorEqualityComparer. With no match, nothing is shown and the output is still
                // set.
                Window? window = _editorWindows!.FirstOrDefault(w => EditorEqualityComparer.Instance.Equals((w.Content as IViewFor)?.ViewModel as IEditorViewModel, editorVM));

                if (window != null)
                {
                    // A visible window is restored if minimized and then focused. A hidden one is
                    // re-owned by the current window and shown centered on it.
                    if (window.Visibility == Visibility.Visible)
                    {
                        if (window.WindowState == WindowState.Minimized)
                            window.WindowState = WindowState.Normal;

                        window.Focus();
                    }
                    else
                    {
                        window.Owner = _currentWindow;
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.Show();
                    }
                }
                interaction.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }
        #endregion

        private void StartByStep_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both the flag and an ExecutableStep parameter are required.
            e.CanExecute = _canExecuteStartByStep && e.Parameter is ExecutableStep;
        }

        private async void StartByStep_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ExecutableStep step)
            {
                // Activate breakpoint if it is not activated
                step.HaveBreakPoint = true;

                // Execute script
                await ViewModel!.StartByStepCommand.Execute();
            }
        }

        public bool StepFilter(string text, object obj)
        {
            // Assumes obj is always a StepSearchData. Any other object makes the next line throw a
            // NullReferenceException.
            StepSearchData stepData = (obj as StepSearchData)!;

            // Reset properties
            stepData.PropertyName = null;
            stepData.IdLookup = false;

            AbstractStep step = stepData.Step;

            // ID lookup
            if (step.Id.ContainsIgnoreCase(text))
            {
                stepData.IdLookup = true;
                return true;
            }

            if (step is ExecutableStep)
            {
                foreach (StepPropertyValue property in step.PropertyValues)
                {
                    // Property expression
                    if (!string.IsNullOrWhiteSpace(property.Expression) && property.Expression.ContainsIgnoreCase(text))
                    {
                        stepData.PropertyName = property.Property.ScreenName;
                        return true;
                    }
                }

                // Step title
                if (step.Title.ContainsIgnoreCase(text))
                {
                    return true;
                }
            }

            // Comment steps are matched only by their text. Empty or whitespace text never
            // matches.
            if (step is CommentStep)
            {
                CommentStep commentStep = (CommentStep)step;
                if (!string.IsNullOrWhiteSpace(commentStep.Text) && commentStep.Text.ContainsIgnoreCase(text))
                    return true;
            }

            return false;
        }

        private IObservable<Unit> ShowGitHandler(IInteractionContext<Unit, Unit> context)
        {
            return Observable.Start(() =>
            {
                string gitFolder = ViewModel!.Catalog;
                string repositoryName = new DirectoryInfo(gitFolder).Name;

                string gitCatalog = Path.Combine(gitFolder, ".git");

                Window? nowWindow = Window.GetWindow(this);

                // When the folder has no .git directory, the user is asked first. Any answer but
                // Yes ends the handler without touching Git.
                if (Directory.Exists(gitCatalog) is false)
                {
                    MessageBoxResult dialogResult = MessageBoxes.Show(nowWindow,
                                                                      string.Format(Studio.LocalizationUI.UIElements.GitRepository_DoesNotExist_Format, repositoryName),
                                                                      "Git - EVVIVIO Studio",
                                                                      MessageBoxButton.YesNo);

                    if (dialogResult is not MessageBoxResult.Yes)
                    {
                        context.SetOutput(Unit.Default);
                        return;
                    }
                }

                // When preferences are not ready, the repository view is started directly, without
                // the init step.
                if (SourceGit.Models.Preference.Instance.IsReady)
                {
                    var result = AppMock.Init(gitFolder);

                    if (result is RepositoryInitResult.Success)
                    {

                        MainWindow mainWindowNew = (MainWindow)Application.Current.MainWindow!;
                        mainWindowNew.BlurEffect();

                        // The main window stays blurred while the Git view is open.
                        AppMock.Start(gitFolder);

                        mainWindowNew.UnBlurEffect();

                        // Open documents are reloaded afterwards, since Git operations can change
                        // files on disk.
                        _ = ViewModel.ReloadAllDocuments.Execute().Subscribe();
                    }
                    else if(result is RepositoryInitResult.Cancelled)
                    {
                        // A cancelled init removes the .git folder with all of its contents.
                        Directory.Delete(gitCatalog, true);
                    }
                    else if(result is RepositoryInitResult.Error)
                    {
                        MessageBoxes.Show(nowWindow,
                                          string.Format(Studio.LocalizationUI.UIElements.GitRepository_InitError_Format, repositoryName),
                                          "Git - EVVIVIO Studio",
                                          MessageBoxButton.OK);
                    }

                }
                else
                    AppMock.Start(gitFolder);

                context.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        private void ProjectToolBarRecorderButton_Click(object sender, RoutedEventArgs e)
        {
            RecorderButton.ContextMenu!.IsOpen = true;
        }

        /// <summary>
        /// Returns null when no dock content hosts a view bound to this exact view model instance.
        /// </summary>
        private static LayoutContent? FindLayoutContent(ILayoutContainer rootContainer, ScriptDocumentViewModel viewModel)
        {
            var res = rootContainer.Descendents().OfType<LayoutContent>()
                .Select(c =>
                {
                    var view = c.Content as IViewFor<ScriptDocumentViewModel>;

                    return new
                    {
                        LayoutContent = c,
                        ViewModel = view?.ViewModel
                    };
                })
                .FirstOrDefault(x => x.ViewModel != null && x.ViewModel == viewModel);

            return res?.LayoutContent;
        }

        /// <summary>
        /// Counts every descendant but not the step itself. For example, a step with two children
        /// that each have one child gives 4.
        /// </summary>
        private int StepFlattenedChildsCount(AbstractStep step)
        {
            int count = 0;

            foreach (AbstractStep child in step.Childs)
            {
                count += StepFlattenedChildsCount(child);
                count++;
            }

            return count;
        }

        private IObservable<Unit> ShowRestorePackageHandler(IInteractionContext<ProjectTreeViewModel, Unit> context)
        {
            return Observable.Start(() =>
            {
                var viewModel = Locator.Current.GetService<RestorePackageViewModel>()!;

                viewModel.SetRobotizationProject(context.Input.Project!);

                new RestorePackageView { ViewModel = viewModel }.ShowDialog();

                context.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// First throws when no anchorable has this ContentId, so callers must pass an id that
        /// exists in the layout.
        /// </summary>
        private LayoutAnchorable GetLayoutAnchorableByContentId(string contentId) =>
            dockManager.Layout.Descendents().OfType<LayoutAnchorable>().First(la => la.ContentId == contentId);

    }
}
