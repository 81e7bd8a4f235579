using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;

namespace VALVINOR.Master.Queues
{
    /// <summary>
    /// The full record of a queue element. InputData, OutputData and Table hold JSON text as the
    /// server sends it; the Deserialized properties hold it parsed.
    /// </summary>
    public class QueueItemData
    {
        public int Id { get; set; }

        public string Data { get; set; }

        public string InputData { get; set; }

        public string OutputData { get; set; }

        public string Table { get; set; }

        [JsonIgnore]
        public Dictionary<string, object> InputDataDeserialized { get; set; }

        [JsonIgnore]
        public Dictionary<string, object> OutputDataDeserialized { get; set; }

        [JsonIgnore]
        public DataTable TableDeserialized { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime? DeadlineDate { get; set; }

        public DateTime? LastRetryTime { get; set; }

        public DateTime? PostponeDate { get; set; }

        public DateTime? ProcessEndTime { get; set; }

        public DateTime? ProcessStartTime { get; set; }
    }
}
