/*
 * Code-behind for the namespaces panel. While the view is active, it binds the add and delete
 * commands, hands the view model to a view host whose contract depends on ProjectTree, mirrors the
 * list's selection into the view model's SelectedNameSpaces collection, and answers
 * ShowNameSpacesInteraction with a modal browser window. Every binding and subscription is
 * disposed on deactivation.
 */
using DynamicData;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using UI;
using UI.ViewModels.TypeBrowser;
using UI.Views.TypeBrowser;

namespace Studio.Views.ProjectScreen.Panels;
/// <summary>
/// Interaction logic for NamespacesPanelView.xaml
/// </summary>
public partial class NamespacesPanelView : ReactiveUserControl<NamespacesPanelViewModel>
{
    public NamespacesPanelView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.BindCommand(ViewModel,
                vm => vm.AddScriptNamespacesCommand,
                v => v.addNamespaces)
                .DisposeWith(d);

            this.BindCommand(ViewModel,
                vm => vm.DeleteScriptNamespacesCommand,
                v => v.RemoveContexItem)
                .DisposeWith(d);

            this.WhenAnyValue(v => v.ViewModel)
                .BindTo(this, v => v.viewHost.ViewModel)
                .DisposeWith(d);
            // A null ProjectTree selects the default-script view and any non-null value selects
            // the project view, so the host's view follows changes to ProjectTree.
            this.WhenAnyValue(v => v.ViewModel.ProjectTree!)
                .Select(project => project == null ? "DefaultScriptNamespacesPanelView" : "ProjectNameSpacesPanelView")
                .BindTo(this, v => v.viewHost.ViewContract)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                vm => vm.PluggableNamespaces,
                v => v.pluggableNamespaces.ItemsSource)
                .DisposeWith(d);

            // Each selection change is paired with the current SelectedNameSpaces collection, and
            // changes that arrive while it is null are ignored below.
            pluggableNamespaces.Events().SelectionChanged
                .WithLatestFrom(this.WhenAnyValue(v => v.ViewModel.SelectedNameSpaces), (sChanged, namespaces) => (sChanged, namespaces))
                .Subscribe(tuple =>
                {
                    var (args, namespaces) = tuple;
                    if (namespaces == null)
                        return;

                    // Only the delta is applied: added items are appended and removed ones
                    // deleted, so the collection follows the list's multi-selection without being
                    // replaced.
                    namespaces.AddRange(args.AddedItems.Cast<string>());
                    foreach (var d in args.RemovedItems.Cast<string>())
                        namespaces.Remove(d);
                })
                .DisposeWith(d);

            // Space runs the delete command with a null parameter, and marking the key handled
            // keeps the list from processing it too.
            this.pluggableNamespaces
                .Events()
                .KeyDown
                .Where(args => args.Key == System.Windows.Input.Key.Space)
                .Do(e => e.Handled = true)
                .Select(_ => (string?)null)
                .InvokeCommand(this, x => x.ViewModel!.DeleteScriptNamespacesCommand)
                .DisposeWith(d);

            // The IsKeyboardFocusWithin check ignores focus moving between the list's own items,
            // so the selection is cleared only when focus leaves the list.
            pluggableNamespaces.Events()
                .LostFocus
                .Where(_ => !pluggableNamespaces.IsKeyboardFocusWithin)
                .Subscribe(_ => pluggableNamespaces.SelectedIndex = -1)
                .DisposeWith(d);

            this.BindInteraction(this.ViewModel!, x => x.ShowNameSpacesInteraction, ShowNameSpaceBrowser)
                .DisposeWith(d);
        });
    }

    public IObservable<Unit> ShowNameSpaceBrowser(IInteractionContext<NamespaceBrowserViewModel, bool> interaction)
    {
        // This runs on the main-thread scheduler because it creates a window. ShowDialog blocks
        // until the window closes, and a null result counts as false.
        return Observable.Start(() =>
        {
            var owner = this.GetWindow<MainWindow>();
            owner.BlurEffect();
            var namespaceBrowser = new NamespaceBrowserWindow()
            {
                ViewModel = interaction.Input,
                Owner = owner,
            };
            interaction.SetOutput(namespaceBrowser.ShowDialog() ?? false);
            owner.UnBlurEffect();
            owner.Focus();
        }, RxApp.MainThreadScheduler);
    }

    /// <summary>
    /// The wheel event is re-raised on scrollViewer, so scrolling over the list scrolls the
    /// enclosing panel.
    /// </summary>
    private void HandlePluggableNamespacesPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
        var eventArg = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = MouseWheelEvent
        };
        scrollViewer.RaiseEvent(eventArg);
    }
}
