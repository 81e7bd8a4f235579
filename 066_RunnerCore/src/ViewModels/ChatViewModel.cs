using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessageModels;
using Runner.Core.ViewModels.Messages;

namespace Runner.Core.ViewModels
{
    /// <summary>
    /// The chat of one contact: its message view models, in display order.
    /// </summary>
    public class ChatViewModel : ViewModelBase
    {
        public ChatViewModel(Guid contactGuid, ReactiveCommand<Unit, Unit> loadPartialHistoryCommand)
        {
            ContactGuid = contactGuid;
            LoadMessagesCommand = loadPartialHistoryCommand;
        }

        public Guid ContactGuid { get; }

        public ReactiveCommand<Unit, Unit> LoadMessagesCommand { get; }

        public ObservableCollection<MessageViewModel> Messages { get; } = new();

        [Reactive] public bool IsInitialized { get; set; }

        public void AddMessage(IMessage message, bool toEnd)
        {
            var viewModel = CreateViewModel(message);
            OnUi(() =>
            {
                if (toEnd) Messages.Add(viewModel);
                else Messages.Insert(0, viewModel);
            });
        }

        public void AddMessages(List<IMessage> messages)
        {
            var viewModels = messages.Select(CreateViewModel).ToList();
            OnUi(() => viewModels.ForEach(Messages.Add));
        }

        public void InsertMessages(int index, List<IMessage> messages)
        {
            var viewModels = messages.Select(CreateViewModel).ToList();
            OnUi(() =>
            {
                foreach (var viewModel in viewModels)
                    Messages.Insert(Math.Min(index, Messages.Count), viewModel);
            });
        }

        public void ClearMessages() => OnUi(() => Messages.Clear());

        /// <summary>
        /// Adds content to the hidden part of the last message that has one.
        /// </summary>
        public void AddHiddenContent(IContent content) =>
            OnUi(() => AppendHidden(Messages.OfType<MessageWithHiddenContentViewModel>().LastOrDefault(), content));

        /// <summary>
        /// Adds a robot log line to the last robot-log message.
        /// </summary>
        public void AddLogContent(IContent content) =>
            OnUi(() => AppendHidden(Messages.OfType<MessageWithHiddenContentViewModel>().LastOrDefault(x => x.Message is RobotLogsMessage), content));

        private static void AppendHidden(MessageWithHiddenContentViewModel? viewModel, IContent content)
        {
            if (viewModel?.Message is not MessageWithHiddenContent message)
                return;
            message.Container.HiddenContent.Add(content);
            viewModel.DisassembleHiddenContent();
        }

        private MessageViewModel CreateViewModel(IMessage message) => message switch
        {
            RobotLogsMessage => new RobotLogsMessageViewModel(message, false),
            RobotExceptionMessage => new ErrorMessageWithHiddenContentViewModel(message, false),
            MessageWithHiddenContent => new MessageWithHiddenContentViewModel(message, false, this),
            ImageMessage => new ImageMessageViewModel(message),
            OpenWindowMessage => new OpenWindowViewModel(message, ContactGuid),
            _ when message.AllContent.Count > 0 && message.AllContent.All(x => x is ErrorTextContent) => new ErrorSimpleMessageViewModel(message),
            _ => new SimpleMessageViewModel(message)
        };

        private static void OnUi(Action action) => RxApp.MainThreadScheduler.Schedule(action);
    }
}
