/*
 * Json.NET shape of one task queue item's status; the raw Status number is turned into a
 * TaskQueueItemStatus only when that property is read.
 */
using System;
using Newtonsoft.Json;

namespace VALVINOR.Master.Tasks;

public sealed class GetTaskQueueItemsStatusResponse
{
	[JsonProperty("id")]
	public int Id { get; set; }

	[JsonProperty("taskQueueId")]
	public int TaskQueueId { get; set; }
	
	[JsonProperty("taskId")]
	public int TaskId { get; set; }
	
	[JsonProperty("created")]
	public DateTime Created { get; set; }

	[JsonProperty("processed")]
	public DateTime? Processed { get; set; }

	[JsonProperty("status")]
	public int Status { get; set; }

	/// <summary>
	/// JsonIgnore keeps serialization from calling this getter, which throws NotSupportedException
	/// for any number the enum does not define.
	/// </summary>
	[JsonIgnore]
	public Enum.TaskQueueItemStatus TaskQueueItemStatus
	{
		get
		{
			if (System.Enum.IsDefined(typeof(Enum.TaskQueueItemStatus), Status))
			{
				return (Enum.TaskQueueItemStatus)System.Enum.ToObject(typeof(Enum.TaskQueueItemStatus), Status);
			}
			
			throw new NotSupportedException();
		}
	}
}
