/*
 * Hosts the file-creation pages behind the view model's router and adapts the window to whichever
 * page is current. The title is picked from the current page's type. While a page's create command
 * runs, a busy indicator is shown and closing is blocked. A finished create sets DialogResult to
 * true and a cancel sets it to false. Directory selection requests from the view model are
 * answered with a folder browser dialog.
 */
using ReactiveUI;
using Ookii.Dialogs.Wpf;
using Studio.ViewModels.Creation;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using static Studio.LocalizationUI.UIElements;
using Visibility = System.Windows.Visibility;

namespace Studio.Views.Creation
{
    public partial class FileCreationHostWindow
    {
        public FileCreationHostWindow()
        {
            InitializeComponent();
            busyIndicator.busyIndicatorTextBlock.Text = FileCreationWindow_UnpackingFiles;
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel,
                        vm => vm.Router,
                        v => v.RoutedViewHost.Router)
                    .DisposeWith(d);

                // Replay(1) with RefCount lets the several pipelines below share one subscription,
                // and each one gets the latest page straight away.
                var currentViewModel = this.WhenAnyObservable(x => x.ViewModel.Router.CurrentViewModel)
                    .WhereNotNull()
                    .Replay(1)
                    .RefCount();

                var pageViewModel = currentViewModel.OfType<FileCreationPageViewModel>()
                    .Replay(1)
                    .RefCount();

                this.BindTo(
                    Observable.Merge(
                        currentViewModel.OfType<CreationIntroPageViewModel>().Select(_ => CreateNewPage_Header),
                        currentViewModel.OfType<ScriptCreationPageViewModel>().Select(_ => FileCreationWindow_ScriptCreationTitle),
                        currentViewModel.OfType<ProjectCreationPageViewModel>().Select(_ => FileCreationWindow_ProjectCreationTitle),
                        currentViewModel.OfType<CloneRepositoryViewModel>().Select(_ => FileCreationWindow_CloneRepositoryTitle)
                    ), x => x.Title).DisposeWith(d);

                // Switch drops the previous page's IsExecuting stream whenever a new page arrives.
                // Clone-repository pages are filtered out, so their create command drives neither
                // the busy indicator nor the close blocking.
                var createCommandIsExecutingObservable = pageViewModel
                    .Where(x => x is not CloneRepositoryViewModel)
                    .Select(x => x.CreateCommand.IsExecuting)
                    .Switch()
                    .Replay(1)
                    .RefCount();

                this.BindTo(createCommandIsExecutingObservable
                    .Select(x => x ? Visibility.Visible : Visibility.Collapsed), x => x.busyIndicator.Visibility).DisposeWith(d);

                // WithLatestFrom only emits once the executing stream has produced a value, so
                // Closing events before that leave Cancel untouched.
                this.Events()
                    .Closing
                    .WithLatestFrom(createCommandIsExecutingObservable)
                    .Subscribe(tuple =>
                    {
                        var (eventArgs, createIsExecuting) = tuple;
                        eventArgs.Cancel = createIsExecuting;
                    }).DisposeWith(d);

                // Setting DialogResult closes the window. A create result therefore waits for the
                // next false from IsExecuting, because closing while it is still true would be
                // cancelled by the Closing handler above. For example, a result emitted while
                // IsExecuting is true is held until IsExecuting turns false.
                this.BindTo(
                    Observable.Merge(
                        pageViewModel.Select(c => c.CreateCommand)
                            .Switch()
                            .Select(result =>
                                createCommandIsExecutingObservable
                                    .Where(isExecuting => !isExecuting)
                                    .Take(1)
                                    .Select(_ => result))
                            .Switch()
                            .Select(_ => true),
                        pageViewModel.Select(c => c.CancelCommand)
                            .Switch()
                            .Select(_ => false)
                    ), x => x.DialogResult
                ).DisposeWith(d);

                this.BindInteraction(ViewModel, 
                        vm => vm.SelectDirectoryInteraction, 
                        HandleSelectDirectoryInteraction)
                    .DisposeWith(d);
            });
        }

        private IObservable<Unit> HandleSelectDirectoryInteraction(IInteractionContext<Unit, string?> context)
        {
            var dialog = new VistaFolderBrowserDialog();
            // ShowDialog returns a nullable bool, so both false and null give a null path.
            var result = dialog.ShowDialog(this) == true ? dialog.SelectedPath : null;
            context.SetOutput(result);
            // The output is already set before this returns, so a single completed value finishes
            // the interaction.
            return Observable.Return(Unit.Default);
        }
    }
}
