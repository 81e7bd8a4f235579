namespace VALVINOR.Master.Queues
{
    /// <summary>
    /// A queue element as the Master server returns it: its id and its data.
    /// </summary>
    public class QueueItem
    {
        public int Key { get; set; }

        public string Value { get; set; }
    }
}
