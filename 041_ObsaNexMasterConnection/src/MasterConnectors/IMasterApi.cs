using Activities.Queues.Enums;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Refit;
using VALVINOR.Master.Data;
using VALVINOR.Master.Queues;
using VALVINOR.Master.Tasks;
using VALVINOR.Master.TaskQueues;
using VALVINOR.Master.Templates;

namespace ObsaNex.MasterConnection.MasterConnectors;

/// <summary>
/// Master's REST API, called through Refit on the HttpClient that MasterConnector shares. Methods
/// returning string get the raw body; methods returning HttpResponseMessage leave the status check
/// to the caller.
/// </summary>
public interface IMasterApi
{
    [Post("/api/token")]
    Task<string> RequestTokenAsync([Body] object credentials);

    [Get("/api/version")]
    Task<string> GetMasterVersionAsync();

    [Get("/api/Projects")]
    Task<HttpResponseMessage> GetProjectListAsync(string groupName = null);

    [Get("/api/Projects/{projectId}")]
    Task<HttpResponseMessage> GetProjectAsync(int projectId);

    [Get("/api/Projects/{projectId}/exists")]
    Task<JsonResult> ProjectExistsAsync(int projectId);

    [Post("/api/Projects/{projectId}/versions")]
    Task<IActionResult> UploadProjectVersionAsync(int projectId, string entryPoint, string version, string description, bool? isActual = null);

    [Get("/api/Projects/{projectId}/download")]
    Task<HttpResponseMessage> DownloadProjectAsync(string projectId, string version);

    [Post("/api/Projects")]
    Task<IActionResult> UploadProject(string entryPoint, string name, string description, string version);

    [Get("/api/Templates")]
    Task<HttpResponseMessage> GetTemplateListAsync(TemplateType templateType);

    [Get("/api/Templates/{templateId}/download")]
    Task<HttpResponseMessage> DownloadTemplateAsync(int templateId, string version);

    [Get("/api/Data/{dataId}")]
    Task<string> GetValueByIdAsync(int dataId, int? agentId = null);

    [Get("/api/Data/byKey/{key}")]
    Task<string> GetValueByKeyAsync(string key, int? agentId = null);

    [Get("/api/Credentials/{dataId}")]
    Task<string> GetCredentialByIdAsync(int dataId, int? agentId = null);

    [Get("/api/Credentials/byKey/{key}")]
    Task<string> GetCredentialByKeyAsync(string key, int? agentId = null);

    [Put("/api/Data/{dataId}")]
    Task SetValueByIdAsync(int dataId, string value);

    [Post("/api/Data/{dataId}")]
    Task UpdateDataByIdAsync(int dataId, string value, string description, DataType? type);

    [Put("/api/Data/byKey/{key}")]
    Task SetValueByKeyAsync(string key, string value);

    [Post("/api/Data/byKey/{key}")]
    Task UpdateOrCreateDataByKeyAsync(string key, string value, string description, DataType? type);

    [Get("/api/Data")]
    Task<IEnumerable<object>> GetDataListAsync(string groupName = null);

    [Get("/api/Queues/GetElement")]
    Task<HttpResponseMessage> GetElementFromQueueAsync(string queueName, string reference = null, int? priority = null, string comment = null);

    [Get("/api/Queues/GetElementExt")]
    Task<HttpResponseMessage> GetElementFromQueueExtAsync(string queueName, string reference = null, int? priority = null, string comment = null, bool? useReferenceStartsWith = null);

    [Post("/api/Queues/PushElement")]
    Task<HttpResponseMessage> PushElementToQueueAsync(string queueName, string data, int? priority = null, string postponeDate = null, string deadlineDate = null, string comment = null, string reference = null, bool? isReferenceUnique = null, int? slaTotal = null);

    [Post("/api/Queues/PushElementFromBody")]
    Task<HttpResponseMessage> PushElementToQueueFromBodyDataAsync(string queueName, [Body] object data, int? priority = null, string postponeDate = null, string deadlineDate = null, string comment = null, string reference = null, bool? isReferenceUnique = null, bool? createNewQueue = null, int? slaTotal = null);

    [Post("/api/Queues/PushElementExt")]
    Task<HttpResponseMessage> PushElementToQueueExtAsync([Body] QueueItemPushApiInputData inputData);

    [Post("/api/Queues/PushDraft")]
    Task<HttpResponseMessage> PushDraftToQueueAsync([Body] PushDraftElementToQueueRequest inputData);

    [Post("/api/Queues/ChangeElementStatusFromDraftToNew")]
    Task<HttpResponseMessage> ChangeElementStatusFromDraftToNew([Body] QueueItemChangeElementStatusFromDraftToNew inputData);

    [Post("/api/Queues/ConfirmQueueItemProcessFinish")]
    Task<HttpResponseMessage> ConfirmQueueItemProcessFinishAsync(string id, bool isSuccess, string errorComment = null, int? errorType = null);

    [Post("/api/Queues/ConfirmQueueItemProcessFinishExt")]
    Task<HttpResponseMessage> ConfirmQueueItemProcessFinishExtAsync([Body] QueueItemConfirmApiInputData inputData);

    [Post("/api/Queues/CancelQueueItem")]
    Task<HttpResponseMessage> CancelQueueItemAsync(string id, string comment = null);

    [Get("/api/Queues/GetQueueItemStatus")]
    Task<HttpResponseMessage> GetQueueItemStatusAsync(int id);

    [Get("/api/Queues/GetQueueItemsByFilters")]
    Task<HttpResponseMessage> GetQueueItemsByFiltersAsync(string queueName, int? maxItems, string statuses, string creationStartDate, string creationEndDate, int? priority, string reference, string comment, QueueItemErrorType? errorType, string errorComment, bool? useReferenceStartsWith, int? skipItems);

    [Post("/api/Queues/RetryTimedOutItem")]
    Task RetryTimedOutItemAsync(int id, DateTime? postponeDate = null, DateTime? deadlineDate = null);

    [Post("/api/Queues/SetComment")]
    Task<HttpResponseMessage> SetCommentForElementAsync(string itemId, string comment);

    [Post("/api/Queues/Postpone")]
    Task<HttpResponseMessage> PostponeElementAsync(string itemId, string postponeDate, int? priority = null);

    [Multipart]
    [Post("/api/IDP/recognize/{templateName}")]
    Task<HttpResponseMessage> RecognizeAsync(string templateName, IFormFile file);

    [Multipart]
    [Post("/api/IDP/files/{processName}")]
    Task<HttpResponseMessage> FilesAsync(string processName, IFormFile file);

    [Get("/api/IDP/result/{id}")]
    Task<HttpResponseMessage> GetResultItemByIdAsync(Guid id, CancellationToken cancellationToken);

    [Post("/api/Tasks/{taskId}/start")]
    Task<StartTaskResponse> StartTask(int taskId);

    [Post("/api/Tasks/start")]
    Task<StartTaskResponse> StartTask(string taskName);

    [Post("/api/Tasks/{taskId}/stop")]
    Task<string> StopTask(int taskId);

    [Get("/api/Tasks")]
    Task<GetTaskListResponse[]> GetTaskList();

    [Get("/api/TaskQueues/items/status")]
    Task<GetTaskQueueItemsStatusResponse[]> GetTaskQueueItemsStatus([Query(CollectionFormat.Multi)] int[] taskQueueItemIds);

    [Get("/api/TaskQueues")]
    Task<GetTaskQueuesListResponse[]> GetTaskQueuesList();

    [Get("/api/TaskQueues/{taskQueueId}/unfinished")]
    Task<GetUnfinishedTaskQueueItemsResponse[]> GetUnfinishedTaskQueueItems(int taskQueueId);

    [Get("/api/TaskQueues/{taskQueueId}/tasks/{taskId}")]
    Task<GetTaskInfoResponse[]> GetTaskInfo(int taskQueueId, int taskId);
}
