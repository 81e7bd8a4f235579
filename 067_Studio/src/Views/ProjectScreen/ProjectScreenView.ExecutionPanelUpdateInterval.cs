using Studio.Core;
using Studio.Core.Projects;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using Studio.Enums.ScriptDebugging;
using Studio.Extensions;
using Studio.ViewModels;
using Studio.ViewModels.DebugPanel;
using Studio.ViewModels.ExecutionPanel;
using Studio.ViewModels.ProjectScreen;
using Studio.Views.Shell;
using Studio.Views.ProjectScreen.Panels;
using Studio.Extensions.Drawing;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Helpers;
using Studio.Views.DesktopRecorder;
using Studio.Views.CaptureTool;
using AvalonDock;
using AvalonDock.Layout;
using UI.Core;
using Studio.Core.Widgets.Scraping;
using Studio.ViewModels.MainWindow.Panels;
using Studio.Views.WebRecorder;

namespace Studio.Views.ProjectScreen
{
    public partial class ProjectScreenView 
    {
#if PROJECTSCREENVIEW_OLD_STARTBYSTEP
        // An older copy of StartByStep_CanExecute/Executed; ProjectScreenView.xaml.cs holds the ones that are built.
        private void StartByStep_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Step start needs an open project and is refused while running, while a step run is
            // pending, or while an activity is being edited.
            e.CanExecute = (ViewModel.IsProjectOpen && !ViewModel.IsExecuting && !ViewModel.IsStepExecutionRequired && !ViewModel.IsActivityInEdition);
        }

        private void StartByStep_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Set before executing so the run starts in step mode; while this flag is true,
            // StartByStep cannot execute again.
            ViewModel.IsStepExecutionRequired = true;
            // ReactiveCommand.Execute returns a cold observable, so nothing runs until it is
            // subscribed; the empty Subscribe starts the project run.
            ViewModel.ExecuteProjectCommand.Execute(default).Subscribe();
        }
#endif

        /// <summary>
        /// Execution panel refreshes at most twice per second.
        /// </summary>
        private static readonly TimeSpan ExecutionPanelUpdateInterval = TimeSpan.FromMilliseconds(500);
    }
}
