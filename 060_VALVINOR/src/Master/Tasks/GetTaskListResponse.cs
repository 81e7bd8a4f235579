/*
 * Json.NET shape of one task in a task list. Name and GroupNames use the null-forgiving
 * initializer, so the compiler treats them as set although they hold null until deserialization
 * fills them.
 */
using Newtonsoft.Json;

namespace VALVINOR.Master.Tasks;

public sealed class GetTaskListResponse
{
	[JsonProperty("id")]
	public int Id { get; set; }

	[JsonProperty("name")]
	public string Name { get; set; } = null!;

	[JsonProperty("description")]
	public string? Description { get; set; }

	[JsonProperty("groupNames")]
	public string[] GroupNames { get; set; } = null!;

	[JsonProperty("taskQueueId")]
	public int? TaskQueueId { get; set; }

	[JsonProperty("folder")]
	public string? Folder { get; set; }

	[JsonProperty("taskQueueItemId")]
	public int? TaskQueueItemId { get; set; }
}
