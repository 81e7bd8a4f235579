/*
 * Json.NET shape of one task queue in a list, with its id, name and counts of new and processing
 * items.
 */
using Newtonsoft.Json;

namespace VALVINOR.Master.TaskQueues;

public sealed class GetTaskQueuesListResponse
{
	[JsonProperty("id")]
	public int? Id { get; set; }

	[JsonProperty("taskQueueName")]
	public string? TaskQueueName { get; set; }

	[JsonProperty("newItemsCount")]
	public int? NewItemsCount { get; set; }

	[JsonProperty("processingItemsCount")]
	public int? ProcessingItemsCount { get; set; }
}
