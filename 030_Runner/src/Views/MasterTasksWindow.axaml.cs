/*
 * Window for searching, sorting and picking a project, with a connection status icon. Its bindings
 * to the view model are created each time the window activates and are disposed when it
 * deactivates. Search text reaches the view model only after typing pauses, while the view model
 * pushes its own value back to the box one way. The window can be closed by Escape, by either of
 * two buttons bound to the same command, or by the view model's close interaction, which the
 * window answers by closing itself.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using Runner.Core.ViewModels;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Runner.Core.Statuses;
using Avalonia.Interactivity;

namespace Runner.Views
{

    public partial class MasterTasksWindow : ReactiveWindow<MasterTasksViewModel>
    {
        /// <summary>
        /// How long the search box must stay unchanged before its text is sent on. Each keystroke
        /// restarts this 500 ms wait.
        /// </summary>
        private const int SearchDelay = 500;//in milliseconds


        public MasterTasksWindow()
        {
            InitializeComponent();
            // Escape activates closeButton, so it runs the same close command that is bound to
            // that button below.
            HotKeyManager.SetHotKey(closeButton, new KeyGesture(Key.Escape)); 

            // A pointer press anywhere in the window collapses the sort drop-down.
            this.PointerPressed += (s, e) => { CloseComboBoxDropDown(); };

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.ProjectSearchString, v => v.contactsSearchTextBox.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.ConnectionDisplayName, v => v.connectionDisplayNameTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.ProjectsInfoListOutput, v => v.projectListBox.ItemsSource)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.SelectedProjectInfo, v => v.projectListBox.SelectedItem)
                    .DisposeWith(d);

                // Each status change is mapped to an icon Canvas through GetIconCanvas.
                this.OneWayBind(ViewModel, vm => vm.ConnectionStatus, v => v.connectionStatusIcon.Child,
                   (status) => GetIconCanvas(status))
                   .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.ProjectItemSortTypes, v => v.sortTypeComboBox.ItemsSource)
                   .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.ProjectsListIsLoading, v => v.loadingProjectsSpinner.IsVisible)
                    .DisposeWith(d);

                // Uses the same flag inverted, so the spinner and the list swap visibility while
                // loading.
                this.OneWayBind(ViewModel, vm => vm.ProjectsListIsLoading, v => v.projectListBox.IsVisible,
                    (value) => !value)
                    .DisposeWith(d);


                this.Bind(ViewModel, vm => vm.SelectedProjectItemSortItem, v => v.sortTypeComboBox.SelectedItem)
                    .DisposeWith(d);

                this.BindInteraction(ViewModel, vm => vm.CloseWindow, CloseWindowInteraction)
                    .DisposeWith(d);

                // Null text is dropped and repeated values are ignored. Throttle then emits only
                // the latest text once 500 ms pass without a change, on the UI thread. For
                // example, typing "abc" quickly produces a single update of "abc".
                this.WhenAnyValue(x => x.contactsSearchTextBox.Text)
                    .Where(x => x != null)
                    .DistinctUntilChanged()
                    .Throttle(TimeSpan.FromMilliseconds(SearchDelay), RxApp.MainThreadScheduler)
                    .BindTo(this, v => v.ViewModel.ProjectSearchString)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.CloseWindowCommand, v => v.closeButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.CloseWindowCommand, v => v.closeWindowCrossButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.ClearSearchCommand, v => v.clearSearchButton)
                   .DisposeWith(d);

            });
        }


        private void CloseComboBoxDropDown()
        {
            sortTypeComboBox.IsDropDownOpen = false;
        }


        private IObservable<Unit> CloseWindowInteraction(IInteractionContext<Unit, Unit> interaction)
        {
            // Runs on the main scheduler because Close touches the UI. SetOutput answers the
            // interaction, so the view model's handling of it completes.
            return Observable.Start(() =>
            {
                interaction.SetOutput(Unit.Default);
                this.Close();
            },
            RxApp.MainThreadScheduler);
        }


        private Canvas GetIconCanvas(ConnectionStatus status)
        {
            // An unlisted status falls back to the connecting icon. If the resource is not a
            // Canvas, the "as" cast yields null.
            switch(status)
            {
                case ConnectionStatus.Connected:
                    return this.FindResource("CanvasConnectedIcon") as Canvas;

                case ConnectionStatus.Connecting:
                    return this.FindResource("CanvasConnectingIcon") as Canvas;

                case ConnectionStatus.Disconnected:
                    return this.FindResource("CanvasDisconnectedIcon") as Canvas;

                case ConnectionStatus.Inactive:
                    return this.FindResource("CanvasInactiveIcon") as Canvas;

                default:
                    return this.FindResource("CanvasConnectingIcon") as Canvas;
            }
        }
    }

}
