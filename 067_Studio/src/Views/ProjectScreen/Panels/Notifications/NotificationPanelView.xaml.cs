/*
 * Lists the panel's notifications in an items control and hides the whole panel when there are
 * none. Both bindings are made on activation and released on deactivation.
 */
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels.Notifications;
using System.Reactive.Disposables;
using System.Windows;

namespace Studio.Views.ProjectScreen.Panels.Notifications
{
    public partial class NotificationPanelView
        : ReactiveUserControl<
            NotificationPanelViewModel>
    {
        public NotificationPanelView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.OneWayBind(
                        ViewModel,
                        vm => vm.Notifications,
                        v => v.notificationsItemsControl.ItemsSource
                    ).DisposeWith(d);

                // Collapsed rather than Hidden, so an empty panel takes no layout space; for
                // example, a count of 0 collapses the panel and 1 or more shows it.
                this.OneWayBind(
                        ViewModel,
                        vm => vm.Notifications.Count,
                        v => v.Visibility,
                        count => count > 0
                            ? Visibility.Visible
                            : Visibility.Collapsed
                    ).DisposeWith(d);
            });
        }
    }
}
