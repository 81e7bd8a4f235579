/*
 * Renders one notification as a bordered message with an action button and a dismiss button. The
 * three brushes come from the notification's type through application resources. The action
 * button's visibility follows whether its command can execute. All bindings are made on activation
 * and released when the control deactivates.
 */
using System;
using ReactiveUI;
using Studio.Notifications;
using Studio.ViewModels.ProjectScreen.Panels.Notifications;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;

namespace Studio.Views.ProjectScreen.Panels.Notifications
{
    public partial class NotificationPanelItemView
        : ReactiveUserControl<NotificationPanelItemViewModel>
    {
        public NotificationPanelItemView()
        {
            InitializeComponent();

            // The first three bindings each map the same Type value, through a different resource
            // suffix, to the Background, BorderBrush and Foreground slots.
            this.WhenActivated(d =>
            {
                this.OneWayBind(
                        ViewModel,
                        vm => vm.Type,
                        v => v.notificationBorder.Background,
                        GetBackgroundBrush
                    ).DisposeWith(d);

                this.OneWayBind(
                        ViewModel,
                        vm => vm.Type,
                        v => v.notificationBorder.BorderBrush,
                        GetBorderBrush
                    ).DisposeWith(d);

                this.OneWayBind(
                        ViewModel,
                        vm => vm.Type,
                        v => v.messageTextBlock.Foreground,
                        GetForegroundBrush
                    ).DisposeWith(d);

                // The button is collapsed instead of disabled while ExecuteActionCommand cannot
                // run, so notifications with no usable action show only the dismiss button.
                // WhenAnyObservable switches to the new command's CanExecute if ViewModel or the
                // command changes.
                this.WhenAnyObservable(v => v.ViewModel.ExecuteActionCommand.CanExecute)
                    .Select(canUseAction => canUseAction
                        ? Visibility.Visible
                        : Visibility.Collapsed)
                    .BindTo(this, v => v.actionButton.Visibility)
                    .DisposeWith(d);

                this.OneWayBind(
                        ViewModel,
                        vm => vm.Message,
                        v => v.messageTextBlock.Text
                    ).DisposeWith(d);

                // BindCommand wires the button's Command to the view model's command, so the
                // button's enabled state also follows CanExecute.
                this.BindCommand(
                        ViewModel,
                        vm => vm.ExecuteActionCommand,
                        v => v.actionButton
                    ).DisposeWith(d);

                this.BindCommand(
                        ViewModel,
                        vm => vm.DismissCommand,
                        v => v.dismissButton
                    ).DisposeWith(d);
            });
        }

        /// <summary>
        /// GetBackgroundBrush, GetBorderBrush and GetForegroundBrush differ only in the key suffix
        /// they look up.
        /// </summary>
        private static Brush GetBackgroundBrush(StudioNotificationType type)
        {
            // Rejects values outside the enum's declared members, such as an int cast to the type,
            // before they can be turned into a resource key.
            if (!Enum.IsDefined(type))
            {
                throw new ArgumentOutOfRangeException(nameof(type));
            }

            // The key is built from the member's name, so a member X needs a resource named
            // StudioNotification.X.Background in the application resources.
            var resourceKey = $"StudioNotification.{type}.Background";

            // FindResource throws if the key is missing, and the cast fails if the resource is not
            // a Brush.
            return (Brush)Application.Current.FindResource(resourceKey);
        }

        private static Brush GetBorderBrush(StudioNotificationType type)
        {
            if (!Enum.IsDefined(type))
            {
                throw new ArgumentOutOfRangeException(nameof(type));
            }

            var resourceKey = $"StudioNotification.{type}.Border";

            return (Brush)Application.Current.FindResource(resourceKey);
        }

        private static Brush GetForegroundBrush(StudioNotificationType type)
        {
            if (!Enum.IsDefined(type))
            {
                throw new ArgumentOutOfRangeException(nameof(type));
            }

            var resourceKey = $"StudioNotification.{type}.Foreground";

            return (Brush)Application.Current.FindResource(resourceKey);
        }
    }
}
