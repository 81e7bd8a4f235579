using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Notifications;
using Studio.Notifications.Handlers;

namespace Studio.ViewModels.ProjectScreen.Panels.Notifications
{
	/// <summary>The notifications panel: one item per notification of the manager, kept in step with it.</summary>
	public class NotificationPanelViewModel : ReactiveObject
	{
		public NotificationPanelViewModel(IStudioNotificationManager manager, IStudioNotificationHandlerContainer handlers)
		{
			void Refresh()
			{
				Notifications.Clear();
				foreach (var notification in manager.Notifications)
					Notifications.Add(new NotificationPanelItemViewModel(notification, manager, handlers));
			}

			Refresh();
			((INotifyCollectionChanged)manager.Notifications).CollectionChanged += (_, _) => RxApp.MainThreadScheduler.Schedule(Refresh);
		}

		public ObservableCollection<NotificationPanelItemViewModel> Notifications { get; } = new();
	}

	/// <summary>A notification: its action (the handler for its kind; none, no action) and dismissing it.</summary>
	public class NotificationPanelItemViewModel : ReactiveObject
	{
		public NotificationPanelItemViewModel(StudioNotification notification, IStudioNotificationManager manager, IStudioNotificationHandlerContainer handlers)
		{
			Notification = notification;
			ExecuteActionCommand = ReactiveCommand.CreateFromObservable(
				() => handlers.Handle(notification).Do(_ => manager.Dismiss(notification)),
				Observable.Return(handlers.CanHandle(notification)));
			DismissCommand = ReactiveCommand.Create(() => manager.Dismiss(notification));
		}

		public StudioNotification Notification { get; }

		public StudioNotificationType Type => Notification.Type;

		public string Message => Notification.Message;

		public ReactiveCommand<Unit, Unit> ExecuteActionCommand { get; }

		public ReactiveCommand<Unit, Unit> DismissCommand { get; }
	}
}
