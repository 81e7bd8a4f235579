/*
 * Json.NET shape of the reply to starting a task: a numeric status, an optional message and the
 * queue and queue item ids.
 */
using System;
using Newtonsoft.Json;

namespace VALVINOR.Master.Tasks;

public sealed class StartTaskResponse
{
	[JsonProperty("status")]
	public int Status { get; set; }

	[JsonProperty("message")]
	public string? Message { get; set; }

	[JsonProperty("taskQueueId")]
	public int? TaskQueueId { get; set; }
	
	[JsonProperty("taskQueueItemId")]
	public int? TaskQueueItemId { get; set; }

	[JsonIgnore]
	public Enum.StartTaskStatus StartTaskStatus
	{
		get
		{
			// A number the enum does not define throws NotSupportedException rather than yielding
			// an undefined enum value.
			if (System.Enum.IsDefined(typeof(Enum.StartTaskStatus), Status))
			{
				return (Enum.StartTaskStatus) System.Enum.ToObject(typeof(Enum.StartTaskStatus), Status);
			}
			
			throw new NotSupportedException();
		}
	}
}
