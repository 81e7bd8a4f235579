/*
 * Base view model for one chat message: it wraps the model, formats its time as hours and minutes,
 * and offers copying based on the sender type. It also keeps at most one hyperlink for display
 * while still recording whether the message has any at all.
 */
using System.Reactive;
using ReactiveUI;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.ViewModels.Messages
{
    public class MessageViewModel : ViewModelBase
    {
        protected const int VisibleHyperlinksCount = 1;

        public IMessage Message { get; set; }

        [Reactive]
        public string TextMessage { get; set; }

        [Reactive]
        public string TimeMessage { get; private set; }

        [Reactive]
        public bool CopyEnabled { get; set; }

        public MessageSenderType SenderType => this.Message.SenderType;

        [Reactive]
        public bool TimerEnabled { get; set; }

        [Reactive]
        public bool HasHyperlink { get; set; }
        [Reactive]
        public List<HyperlinkContent> Hyperlinks { get; set; }


        public ReactiveUI.Interaction<Unit, Unit> CloseFlayoutMenuInteraction { get; }

        public MessageViewModel(IMessage model)
            : base()
        {
            this.TextMessage = string.Empty;
            this.TimeMessage = string.Empty;
            this.TimerEnabled = true;

            this.CloseFlayoutMenuInteraction = new ReactiveUI.Interaction<Unit, Unit>();

            this.Message = model ?? throw new ArgumentNullException(nameof(model));

            this.Hyperlinks = new List<HyperlinkContent>();
            // HasHyperlink is set for every hyperlink seen, but the list keeps only the first
            // VisibleHyperlinksCount. With three hyperlinks, the first is added, and the second
            // sets the flag and ends the loop.
            foreach (HyperlinkContent hyperlink in Message.AllContent.Where(nextContent => nextContent is HyperlinkContent))
            {
                HasHyperlink = true;
                if (Hyperlinks.Count >= VisibleHyperlinksCount)
                {
                    break;
                }
                Hyperlinks.Add(hyperlink);
            }

            // Copying is offered only for Robot and Runner senders.
            this.CopyEnabled = this.SenderType == MessageSenderType.Robot || this.SenderType == MessageSenderType.Runner;

            this.UpdateTimeMessage();
        }

        /// <summary>
        /// Public so the shown time can be refreshed; "HH" is 24-hour, so 2:05 pm shows as "14:05".
        /// </summary>
        public void UpdateTimeMessage()
        {
            this.TimeMessage = this.Message.DateTime.ToString("HH:mm");
        }
    }
}
