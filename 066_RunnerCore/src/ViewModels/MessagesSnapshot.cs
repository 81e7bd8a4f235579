using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.ViewModels.Messages;

namespace Runner.Core.ViewModels
{
    /// <summary>
    /// Класс с функциями, позволяющими получить часть или весь список сообщений.
    /// </summary>
    public static class MessagesSnapshot
    {
        /// <summary>
        /// Returns a copied list, so later changes to the collection do not affect it. A null
        /// collection gives an empty list.
        /// </summary>
        public static IEnumerable<MessageViewModel> GetSnapshot(ObservableCollection<MessageViewModel>? allMessages)
        {
            return allMessages?.ToList() ?? new List<MessageViewModel>();
        }

        public static IEnumerable<MessageViewModel> GetSnapshotWithoutSystemMessages(ObservableCollection<MessageViewModel>? allMessages)
        {
            // The filtered result is copied into a new list. A null collection gives
            // an empty list.
            return allMessages?.Where(x => !x.SenderType.Equals(MessageSenderType.System)).ToList() ?? new List<MessageViewModel>();
        }

        public static IEnumerable<MessageViewModel> GetSnapshotWithOnlySystemMessages(ObservableCollection<MessageViewModel>? allMessages)
        {
            // Keeps only System-sender messages. The filter is evaluated once into a copied list, and a null
            // collection gives an empty list.
            return allMessages?.Where(x => x.SenderType.Equals(MessageSenderType.System)).ToList() ?? new List<MessageViewModel>();
        }
    }
}
