/*
 * Plain mutable record of history-loading progress: last source name, last item index and
 * completion flags.
 */
namespace Runner.Core.Contacts
{
    public class HistoryLoadingInfo
    {
        public string LastHistorySourceName { get; set; }
        public int LastItemIndex { get; set; }
        public bool AllLoaded { get; set; }
        public bool IsSystemFirstMessage { get; set; }
    }
}
