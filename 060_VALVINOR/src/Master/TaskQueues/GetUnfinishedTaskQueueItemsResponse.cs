/*
 * Json.NET shape of one unfinished task queue item: the fields of the task info response without
 * finish time and comment. Both times keep DateTime.MinValue when absent, and the nullable fields
 * stay null when missing.
 */
using System;
using Newtonsoft.Json;
using VALVINOR.Master.Enum;

namespace VALVINOR.Master.TaskQueues;

public sealed class GetUnfinishedTaskQueueItemsResponse
{
	[JsonProperty("taskQueueItemId")]
	public int? TaskQueueItemId { get; set; }

	[JsonProperty("taskId")]
	public int? TaskId { get; set; }

	[JsonProperty("taskName")]
	public string? TaskName { get; set; }

	[JsonProperty("taskQueueItemStatus")]
	public TaskQueueItemStatus TaskQueueItemStatus { get; set; }

	[JsonProperty("entryTime")]
	public DateTime EntryTime { get; set; }

	[JsonProperty("lastStartTime")]
	public DateTime LastStartTime { get; set; }

	[JsonProperty("agentId")]
	public int? AgentId { get; set; }

	[JsonProperty("agentName")]
	public string? AgentName { get; set; }

	[JsonProperty("taskHistoryId")]
	public int? TaskHistoryId { get; set; }
}
