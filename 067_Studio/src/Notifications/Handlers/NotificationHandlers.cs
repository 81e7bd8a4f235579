using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using QLicense;
using Studio.Assistive;
using Studio.Interactions;
using Studio.ViewModels;
using VALVINOR.Engine;

namespace Studio.Notifications.Handlers
{
	/// <summary>Acts on one kind of notification: checks whether to show it, and runs its action when the user picks it.</summary>
	public interface IStudioNotificationHandler
	{
		Guid NotificationId { get; }

		/// <summary>Pushes its notification when the condition holds.</summary>
		void Check(IStudioNotificationManager manager);

		IObservable<Unit> Handle(StudioNotification notification);
	}

	public interface IStudioNotificationHandlerContainer
	{
		void AddHandler(IStudioNotificationHandler handler);

		void CheckAll(IStudioNotificationManager manager);

		bool CanHandle(StudioNotification notification);

		/// <summary>Runs the action of the handler for the notification's id (none: completes at once).</summary>
		IObservable<Unit> Handle(StudioNotification notification);
	}

	public class StudioNotificationHandlerContainer : IStudioNotificationHandlerContainer
	{
		private readonly List<IStudioNotificationHandler> _handlers = new();

		public void AddHandler(IStudioNotificationHandler handler) => _handlers.Add(handler);

		public void CheckAll(IStudioNotificationManager manager) => _handlers.ForEach(h => h.Check(manager));

		public bool CanHandle(StudioNotification notification) => _handlers.Any(h => h.NotificationId == notification.Id);

		public IObservable<Unit> Handle(StudioNotification notification) =>
			_handlers.FirstOrDefault(h => h.NotificationId == notification.Id)?.Handle(notification) ?? Observable.Return(Unit.Default);
	}

	/// <summary>Without a valid licence Studio runs in demo mode: says so, and picking it opens the activation dialog.</summary>
	public class InvalidLisenceNotificationHandler : IStudioNotificationHandler
	{
		public Guid NotificationId => StudioNotificationGuids.InvalidLicense;

		public void Check(IStudioNotificationManager manager)
		{
			if (Validate.ValidateLicenseByPath()?.Status != LicenseStatus.VALID)
				manager.Push(new StudioNotification(NotificationId)
				{
					Type = StudioNotificationType.Warning,
					Message = LocalizationUI.Messages.MessageBox_NoCompetitiveLicense_UseDemo,
				});
		}

		public IObservable<Unit> Handle(StudioNotification notification) =>
			DialogInteractions.ShowActivationDialog.Handle(new ActivationViewModel(KnowledgeBaseManager.Root)).Select(_ => Unit.Default);
	}

	/// <summary>The clipboard error is pushed where it happens; picking it has nothing more to do.</summary>
	public class ClipboardErrorNotificationHandler : IStudioNotificationHandler
	{
		public Guid NotificationId => StudioNotificationGuids.ClipboardError;

		public void Check(IStudioNotificationManager manager)
		{
		}

		public IObservable<Unit> Handle(StudioNotification notification) => Observable.Return(Unit.Default);
	}
}
