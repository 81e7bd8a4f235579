using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Markup.Xaml;
using Runner.Core.ViewModels;
using Runner.Controls;
using Runner.Core.Services;
using Runner.Core.Util;
using Splat;
using System.Timers;
using Avalonia.Layout;
using Runner.Core.Models.Messages.MessagesManagement;
using Avalonia.Controls.Presenters;
using Runner.Core.ViewModels.Messages;
using Runner.Extensions;
using Runner.Core.Models.Messages;

namespace Runner.Views;

public partial class ChatView : ReactiveUserControl<ChatViewModel>
{
	private readonly IUnreadMessageService _unreadMessageService;
	private const double SmootScrollSpeed = 0.25; // Animation duration in seconds
	private const int DeltaResizePixels = 5; // Delta pixels
	private const double DeltaMultiplyAutoScroll = 3;
	private static readonly DirectProperty<ChatView, Range> VisibleRangeProperty =
					AvaloniaProperty.RegisterDirect<ChatView, Range>
					(nameof(VisibleRange), o => o.VisibleRange, (o, v) => o.VisibleRange = v);
	private const int WheelScrollSize = 50; // Pixels
	private const int DelayFirstScrollMillisecond = 25;
	private const int DelayShowScrollButtonMillisecond = 200;
	private const int HyperlinkBlockHeight = 72;
	private double _offsetY;
	private Vector _storedScrollOffset;
	private double _oldMaximumScroll;
	private bool _isHistoryLoading = false;
	private Range _visibleRange;

	public ChatView()
	{
		InitializeComponent();
		_unreadMessageService = Locator.Current.GetService<IUnreadMessageService>();
		scrollToEndMessageButton.AddHandler(PointerPressedEvent, new EventHandler<PointerPressedEventArgs>(ClickHandler), RoutingStrategies.Tunnel);
		scrollToEndMessageButton.AddHandler(PointerWheelChangedEvent, new EventHandler<PointerWheelEventArgs>(PointerWheelHandler), RoutingStrategies.Tunnel);
		Messages.AddHandler(PointerPressedEvent, MessagesPointerPressedHandler, RoutingStrategies.Tunnel);
		this.WhenActivated(d =>
		{
			var verticalScrollOffsetObservable = Messages.WhenAnyValue(listBox => listBox.Scroll.Offset).Select(_ => Unit.Default);
			var extentObservable = Messages.WhenAnyValue(listBox => listBox.Scroll.Extent).Select(_ => Unit.Default);
			extentObservable
						.Subscribe(_ => HandleExtentChange())
						.DisposeWith(d);
			verticalScrollOffsetObservable
							.Subscribe(_ => HandleOffsetChange())
							.DisposeWith(d);
			verticalScrollOffsetObservable
					.Throttle(TimeSpan.FromMilliseconds(DelayShowScrollButtonMillisecond), RxApp.MainThreadScheduler)
					.Subscribe(_ => ShowHideScrollToEndButton());
			this.WhenAnyValue(x => x.ViewModel)
					.WhereNotNull()
					.Throttle(TimeSpan.FromMilliseconds(DelayFirstScrollMillisecond), RxApp.MainThreadScheduler)
					.Subscribe(viewModel =>
					{
						if (!viewModel.IsInitialized)
						{
							SetScrollPositionToLastReadMessage();
							if (ViewModel != null && ViewModel.ContactGuid == ReservedGuids.RunnerContactGuid)
							{
								SetAsReadMessageInView();
								SmoothScrollToEnd();
							}
						}
						viewModel.IsInitialized = true;
					});
			this.OneWayBind(ViewModel, vm => vm.Messages, v => v.Messages.ItemsSource).DisposeWith(d);
			this.WhenAnyValue(x => x.Messages.Scroll.Offset).Subscribe(x => _storedScrollOffset = Messages.Scroll.Offset).DisposeWith(d);
		});
	}

	protected override void OnLoaded(RoutedEventArgs e)
	{
		if (ViewModel != null && Messages.Scroll is ScrollViewer)
			Messages.Scroll.Offset = _storedScrollOffset;
		base.OnLoaded(e);
	}

	private async Task MessagesPointerPressedHandler(object sender, PointerPressedEventArgs e)
	{
		if (sender != null)
		{
			if (e.GetCurrentPoint(this).Properties.IsRightButtonPressed || e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
			{
				if (Messages.Scroll is ScrollViewer scrollViewer)
				{
					var visibleMessages = GetMessagesInView(scrollViewer);
					foreach (var el in visibleMessages)
					{
						if (el != null)
						{
							try
							{
								await el.CloseFlayoutMenuInteraction.Handle(Unit.Default);
							}
							catch { }
						}
					}
				}
			}
		}
	}

	private void ClickHandler(object sender, PointerPressedEventArgs e)
	{
		if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
		{
			SmoothScrollToEnd();
		}
	}

	private void PointerWheelHandler(object sender, PointerWheelEventArgs e)
	{
		if (Messages.Scroll is ScrollViewer scrollViewer)
		{
			scrollViewer.Offset = new Vector(Messages.Scroll.Offset.X, Messages.Scroll.Offset.Y - e.Delta.Y * WheelScrollSize);
		}
	}

	private void SmoothScrollToEnd()
	{
		if (Messages.Scroll is ScrollViewer scrollViewer)
		{
			scrollViewer.SmoothScrollToEnd(SmootScrollSpeed);
			_offsetY = VerticalScrollMaximum;
		}
		SetAllMessageRead();
	}

	private Range VisibleRange
	{
		get => _visibleRange;
		set => SetAndRaise(VisibleRangeProperty, ref _visibleRange, value);
	}

	private double VerticalScrollMaximum
	{
		get
		{
			if (Messages.Scroll is not ScrollViewer scrollViewer)
				return 0;
			return scrollViewer.ScrollBarMaximum.Length;
		}
	}

	private IEnumerable<MessageViewModel> GetSnapshotMessageModels()
	{
		// a little bit tricky to avoid "Collection was modified; enumeration operation may not execute."
		if (ViewModel?.Messages != null)
			return ViewModel!.Messages.ToList();
		return new List<MessageViewModel>();
	}

	private void SetAllMessageRead()
	{
		if (ViewModel == null)
			return;
		_unreadMessageService?.SetUnreadCount(ViewModel, 0);
		var unreadMessages = GetSnapshotMessageModels().Where(x => x.Message.UnreadData.GetUnread(ViewModel.ContactGuid)).Select(x => x.Message).ToList();
		foreach (var message in unreadMessages)
			message.UnreadData.SetUnread(ViewModel.ContactGuid, false);
	}

	private void SetCounterReadMessage()
	{
		if (ViewModel == null)
			return;
		int count = GetSnapshotMessageModels().Count(x => x.Message.UnreadData.GetUnread(ViewModel.ContactGuid) && x.Message.SenderType != MessageSenderType.User);
		_unreadMessageService?.SetUnreadCount(ViewModel, count);
	}

	private void HandleExtentChange()
	{
		if (ViewModel == null)
			return;
		if (ViewModel.IsInitialized)
			SetAsReadMessageInView();

		if (_isHistoryLoading)
		{
			if (VerticalScrollMaximum - _oldMaximumScroll > 0)
			{
				if (Messages.Scroll is ScrollViewer scrollViewer)
				{
					scrollViewer.Offset = new Vector(scrollViewer.Offset.X, VerticalScrollMaximum - _oldMaximumScroll);
					_offsetY = scrollViewer.Offset.Y;
					_oldMaximumScroll = VerticalScrollMaximum;
					_isHistoryLoading = false;
				}
			}
		}
		if (!AnimationExtensions.IsAnimationRunning)
		{
			AutoScrollToLastContactMessage();
			AutoScrollToEnd();
		}
	}

	private void HandleOffsetChange()
	{
		if (Messages.Scroll is not ScrollViewer || ViewModel == null)
			return;
		if (ViewModel.IsInitialized)
		{
			SetAsReadMessageInView();
		}
		CheckLoadMessagesFromHistory();
		_offsetY = Messages.Scroll.Offset.Y;
	}

	private void CheckLoadMessagesFromHistory()
	{
		if (Messages == null || Messages.Scroll == null || ViewModel == null || _isHistoryLoading)
			return;
		if (Messages.Items.Count > 0) // Prevent from load messages on start
		{
			if (Messages.Scroll.Offset.Y == 0)
			{
				_oldMaximumScroll = VerticalScrollMaximum;
				_isHistoryLoading = true;
				ViewModel?.LoadMessagesCommand.Execute();
			}
		}
	}

	private void ShowHideScrollToEndButton()
	{
		if (ViewModel == null || Messages.Scroll is not ScrollViewer scrollViewer)
			return;
		if (VerticalScrollMaximum - scrollViewer.Offset.Y < DeltaResizePixels)
		{
			scrollToEndMessageButton.IsVisible = false;
			if (ViewModel != null)
				if (GetSnapshotMessageModels().Count(x => x.Message.UnreadData.GetUnread(ViewModel.ContactGuid)) == 1)
					SetAllMessageRead();
			_unreadMessageService?.SetUnreadCount(ViewModel, 0);
		}
		else
		{
			scrollToEndMessageButton.IsVisible = true;
		}
	}

	private void SetAsReadMessageInView()
	{
		if (Messages.Scroll is not ScrollViewer scrollViewer || ViewModel == null)
			return;
		var visibleMessages = GetMessagesInView(scrollViewer);
		var unreadMessages = visibleMessages.Where(x => x.Message.UnreadData.GetUnread(ViewModel.ContactGuid));
		foreach (var item in unreadMessages)
		{
			var messageToSetAsRead = GetSnapshotMessageModels().FirstOrDefault(x => x == item);
			messageToSetAsRead?.Message.UnreadData.SetUnread(ViewModel.ContactGuid, false);
		}
		SetCounterReadMessage();
	}

	private void SetScrollPositionToLastReadMessage()
	{
		if (Messages.Scroll is not ScrollViewer scrollViewer)
			return;
		var (offset, height) = FirstUnreadMessageOffset();
		if (offset != 0 || height != 0)
		{
			var offsetToSet = offset;
			offsetToSet -= scrollViewer.Viewport.Height;
			scrollViewer.Offset = new Vector(0, offsetToSet);
		}
		else
			scrollViewer.ScrollToEnd();
		SetCounterReadMessage();
	}
	private (double, double) FirstUnreadMessageOffset()
	{
		if (ViewModel == null)
			return (0, 0);
		var unreadMessageModel = GetSnapshotMessageModels().Where(x => x.Message.UnreadData.GetUnread(ViewModel.ContactGuid) && x.Message.SenderType != MessageSenderType.User)
																.OrderBy(x => x.Message.DateTime).FirstOrDefault();
		if (unreadMessageModel == null)
			return (0, 0);
		var container = Messages.ContainerFromItem(unreadMessageModel) as ListBoxItem;
		int hyperlinkHeight = 0;
		if (unreadMessageModel.HasHyperlink)
		{
			hyperlinkHeight = HyperlinkBlockHeight;
		}
		if (container != null)
		{
			return (container.Bounds.Top, container.Bounds.Height + hyperlinkHeight);
		}
		return (0, 0);
	}

	private List<MessageViewModel> GetMessagesInView(ScrollViewer scrollViewer)
	{
		var visibleMessages = new List<MessageViewModel>();
		if (ViewModel == null)
			return visibleMessages;
		Rect visibleArea = new Rect(new Point(scrollViewer.Offset.X, scrollViewer.Offset.Y),
																new Point(scrollViewer.Viewport.Width + scrollViewer.Offset.X,
																					scrollViewer.Viewport.Height + scrollViewer.Offset.Y));
		foreach (var item in GetSnapshotMessageModels())
		{
			if (Messages.ContainerFromItem(item) is ListBoxItem container)
			{
				var rectMessage = container.Bounds;
				if (rectMessage.Intersects(visibleArea))
				{
					visibleMessages.Add(item);
				}
			}
		}
		return visibleMessages;
	}

	private void AutoScrollToEnd()
	{
		if (ViewModel == null)
			return;
		var (offset, height) = FirstUnreadMessageOffset();
		if (offset != 0 || height != 0)
		{
			var delta = VerticalScrollMaximum - _offsetY;
			if (delta > 0 && delta <= height * DeltaMultiplyAutoScroll)
			{
				SmoothScrollToEnd();
			}
		}
	}

	private void AutoScrollToLastContactMessage()
	{
		if (ViewModel == null)
			return;
		var lastNonUserMessage = GetSnapshotMessageModels().Where(x => x.Message.SenderType != MessageSenderType.User).OrderByDescending(x => x.Message.DateTime).FirstOrDefault();
		if (lastNonUserMessage != null && lastNonUserMessage.SenderType == MessageSenderType.Contact)
		{
			var container = Messages.ContainerFromItem(lastNonUserMessage) as ListBoxItem;
			if (container != null)
			{
				var offsetToSet = container.Bounds.Top;
				if (Messages.Scroll is not ScrollViewer scrollViewer)
					return;
				offsetToSet -= scrollViewer.Viewport.Height - container.Bounds.Height;
				scrollViewer.SmoothScrollToPosition(offsetToSet, SmootScrollSpeed, SmoothScrollToEnd);
			}
		}
	}
}
