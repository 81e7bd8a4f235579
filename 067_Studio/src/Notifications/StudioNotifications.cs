using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Studio.Notifications
{
	public enum StudioNotificationType
	{
		Information,
		Warning,
		Error,
	}

	/// <summary>
	/// A notification shown in the notification panel. The id names its kind (StudioNotificationGuids):
	/// a new notification replaces a shown one of the same id.
	/// </summary>
	public class StudioNotification
	{
		public StudioNotification(Guid id) => Id = id;

		public Guid Id { get; }

		public StudioNotificationType Type { get; init; }

		public string Message { get; init; }
	}

	public static class StudioNotificationGuids
	{
		public static readonly Guid ClipboardError = new("6b1f4f57-6f0e-4a8e-9a51-3c1c2f0b7d01");

		public static readonly Guid InvalidLicense = new("0d8e3c52-4b7a-4f61-9d2e-7a5c1b9e4f10");
	}

	public interface IStudioNotificationManager
	{
		ReadOnlyObservableCollection<StudioNotification> Notifications { get; }

		void Push(StudioNotification notification);

		void Dismiss(StudioNotification notification);
	}

	public class StudioNotificationManager : IStudioNotificationManager
	{
		private readonly ObservableCollection<StudioNotification> _notifications = new();

		public StudioNotificationManager() => Notifications = new(_notifications);

		public ReadOnlyObservableCollection<StudioNotification> Notifications { get; }

		public void Push(StudioNotification notification)
		{
			lock (_notifications)
			{
				if (_notifications.FirstOrDefault(x => x.Id == notification.Id) is { } shown)
					_notifications.Remove(shown);
				_notifications.Add(notification);
			}
		}

		public void Dismiss(StudioNotification notification)
		{
			lock (_notifications)
				_notifications.Remove(notification);
		}
	}
}
