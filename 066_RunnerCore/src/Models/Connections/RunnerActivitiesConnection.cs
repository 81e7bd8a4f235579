/*
 * Bridges runner code to a master server for credential and data values, work-queue items,
 * document recognition (IDP) and queue attachments. Each public method first runs guard helpers:
 * the hub is present and connected, the arguments have the right shape, and the master version is
 * high enough. It then forwards the call to the MasterApi, QueueApi or IdpApi client, or to the
 * queue connection held by the runner connection service. HTTP replies pass through CheckResponse,
 * which turns a failed status into an exception. The JSON body is then parsed, and queue item data
 * is normalized by PrepareDataFields. Version comparisons choose between legacy and extended
 * endpoints, and the only shared state is the service resolved at construction.
 */
using MasterApiVersions;
using Splat;
using VALVINOR.Master;
using VALVINOR.Master.Data;
using VALVINOR.Master.Enum;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.IDP;
using VALVINOR.Master.Queues;
using VALVINOR.Master.Tasks;
#nullable enable
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Runner.Core.Localization;
using Runner.Core.Services;
using System.Net.Http;
using CSharpRes = Runner.Core.Localization.Resources;
using Activities.Queues.Enums;
using System.Data;

namespace Runner.Core.Models.Connections;
/// <summary>
/// Keeps no state besides the connection service. MasterVersion is read through the service on each
/// access, so version checks follow whichever master the service holds at call time. Every read of
/// Status throws NotSupportedException, so connection state is checked inside each method through
/// the hub connection instead.
/// </summary>
public class RunnerActivitiesConnection : IMasterConnection, IMasterQueue, IMasterStatus, IMasterData, IMasterTask, IMasterIDP
{
    private readonly IRunnerConnectionsService _runnerConnectionService;

    /// <inheritdoc />
    public Version? MasterVersion => _runnerConnectionService.MasterConnector.MasterVersion;

    /// <inheritdoc />
    public ConnectionStatus Status => throw new NotSupportedException();

    /// <summary>
    /// Resolves the connection service once from the Splat locator. The null-forgiving operator
    /// hides a missing registration, so the service must be registered before construction for
    /// later member access on the field to work.
    /// </summary>
    public RunnerActivitiesConnection()
    {
        _runnerConnectionService = Splat.Locator.Current.GetService<IRunnerConnectionsService>()!;
    }

    /// <summary>
    /// The data methods share a guard order: hub present, hub Connected, argument shape, then a
    /// master version of at least ApiVersions.Data. A failing guard throws before any request is
    /// sent.
    /// </summary>
    public async Task<string?> GetCredentialByIdAsync(int id, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyIntId(id);
        VerifyMasterVersion(ApiVersions.Data);

        return await _runnerConnectionService.MasterConnector.MasterApi.GetCredentialByIdAsync(id);
    }

    /// <summary>
    /// A key that is null, empty or whitespace only, such as "  ", throws ArgumentException before
    /// the version check runs.
    /// </summary>
    public async Task<string?> GetCredentialByKeyAsync(string key, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyDataKey(key);
        VerifyMasterVersion(ApiVersions.Data);

        return await _runnerConnectionService.MasterConnector.MasterApi.GetCredentialByKeyAsync(key);
    }

    public async Task<string?> GetValueByIdAsync(int id, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyIntId(id);
        VerifyMasterVersion(ApiVersions.Data);

        return await _runnerConnectionService.MasterConnector.MasterApi.GetValueByIdAsync(id);
    }

    public async Task<string?> GetValueByKeyAsync(string key, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyDataKey(key);
        VerifyMasterVersion(ApiVersions.Data);

        return await _runnerConnectionService.MasterConnector.MasterApi.GetValueByKeyAsync(key);
    }

    /// <summary>
    /// VerifyValue rejects only null, so an empty string is accepted and written.
    /// </summary>
    public async Task SetValueByIdAsync(int id, string value, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyIntId(id);
        VerifyValue(value);
        VerifyMasterVersion(ApiVersions.Data);

        await _runnerConnectionService.MasterConnector.MasterApi.SetValueByIdAsync(id, value);
    }

    public async Task SetValueByKeyAsync(string key, string value, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyDataKey(key);
        VerifyValue(value);
        VerifyMasterVersion(ApiVersions.Data);

        await _runnerConnectionService.MasterConnector.MasterApi.SetValueByKeyAsync(key, value);
    }

    /// <summary>
    /// Requires UpdateOrCreateData rather than Data. The forwarded call puts description before
    /// type, so its argument order differs from this signature.
    /// </summary>
    public async Task UpdateDataByIdAsync(int dataId, string value, DataType type, string? description = null, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyIntId(dataId);
        VerifyValue(value);
        VerifyMasterVersion(ApiVersions.UpdateOrCreateData);

        await _runnerConnectionService.MasterConnector.MasterApi.UpdateDataByIdAsync(dataId, value, description, type);
    }

    public async Task UpdateOrCreateDataByKeyAsync(string key, string value, DataType type, string? description = null, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyDataKey(key);
        VerifyValue(value);
        VerifyMasterVersion(ApiVersions.UpdateOrCreateData);

        await _runnerConnectionService.MasterConnector.MasterApi.UpdateOrCreateDataByKeyAsync(key, value, description, type);
    }

    /// <summary>
    /// Needs the QueueCancelItem version. A null comment is passed through unchecked, and on
    /// success nothing is read from the reply.
    /// </summary>
    public async Task CancelElementOfQueueAsync(string itemId, string? comment, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(itemId);
        VerifyMasterVersion(ApiVersions.QueueCancelItem);

        var response = await _runnerConnectionService.MasterConnector.MasterApi.CancelQueueItemAsync(itemId, comment);
        await CheckResponse(response);
    }

    public async Task ConfirmElementOfQueueAsync(string itemId, bool isSuccess, string? errorComment, int? errorType, string? errorDetails, Dictionary<string, object>? outputData, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(itemId);
        VerifyMasterVersion(ApiVersions.Queue);

        // Only a master between Queue and QueueExtended takes this branch, because a null version
        // has already been rejected above. This legacy call sends neither errorDetails nor
        // outputData.
        if (ApiVersions.QueueExtended > MasterVersion)
        {
            var response = await _runnerConnectionService.MasterConnector.MasterApi.ConfirmQueueItemProcessFinishAsync(itemId, isSuccess, errorComment, errorType);
            await CheckResponse(response);
        }
        else
        {
            // Output data travels as JSON text, so a dictionary holding count = 3 becomes
            // {"count":3}. A null dictionary leaves OutputData null.
            string? outData = null;
            if (outputData != null)
            {
                outData = JsonConvert.SerializeObject(outputData);
            }
            // itemId must be numeric here: int.Parse throws FormatException for text such as
            // "abc", and nothing catches it. The int errorType is cast straight to the enum, so an
            // undefined number passes through as is.
            var inData = new QueueItemConfirmApiInputData
            {
                Id = int.Parse(itemId),
                IsSuccess = isSuccess,
                ErrorComment = errorComment,
                ErrorType = (QueueItemErrorType?)errorType,
                ErrorDetails = errorDetails,
                OutputData = outData
            };
            // Unlike the legacy branch, this call returns no response to check and receives the
            // caller's cancellation token.
            await _runnerConnectionService.MasterConnector.QueueApi.ConfirmQueueItemProcessFinishExtAsync(inData, cancellationToken);
        }
    }

    public async Task<KeyValuePair<QueueItem, QueueItemData>?> GetElementFromQueueAsync(string queueName, string? reference, int? priority, string? comment, bool useReferenceStartsWith, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(queueName);
        VerifyMasterVersion(ApiVersions.Queue);

        HttpResponseMessage response;

        // A master below QueueExtended gets the legacy endpoint. It has no useReferenceStartsWith
        // parameter and returns only a QueueItem, so the value of the pair is null.
        if (MasterApiVersions.ApiVersions.QueueExtended > MasterVersion)
        {
            response = await _runnerConnectionService.MasterConnector.MasterApi.GetElementFromQueueAsync(queueName, reference, priority, comment);
            await CheckResponse(response);
            // Any parse failure, including an empty body, gives null instead of an exception. A
            // body holding the JSON literal null gives a pair whose key is null.
            try
            {
                var queueItem = JsonConvert.DeserializeObject<QueueItem>(await response.Content.ReadAsStringAsync());
                return new KeyValuePair<QueueItem, QueueItemData>(queueItem!, null!);
            }
            catch
            {
                return null;
            }
        }
        else
        {

            response = await _runnerConnectionService.MasterConnector.MasterApi.GetElementFromQueueExtAsync(queueName, reference, priority, comment, useReferenceStartsWith);
            await CheckResponse(response);

            try
            {
                // Here a JSON null body makes PrepareDataFields throw, and the catch turns that
                // into a null result. The QueueItem key and value are copied from Id and Data, so
                // both halves of the pair describe the same item.
                var queueItemData = JsonConvert.DeserializeObject<QueueItemData>(await response.Content.ReadAsStringAsync());
                PrepareDataFields(queueItemData!);
                var queueItem = new QueueItem { Key = queueItemData!.Id, Value = queueItemData.Data };

                return new KeyValuePair<QueueItem, QueueItemData>(queueItem, queueItemData);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Needs the QueueFilters version. maxItems defaults to 100 and statuses to "new". Null
    /// reference, comment and errorComment are replaced with empty strings before the request.
    /// </summary>
    public async Task<List<QueueItemData>?> GetQueueElementsByFilters(string queueName, int? maxItems = 100, string statuses = "new", DateTime? creationStartDate = default,
                                                                DateTime? creationEndDate = default, int? priority = default, string? reference = null,
                                                                string? comment = null, QueueItemErrorType? errorType = default, string? errorComment = null,
                                                                bool? useReferenceStartsWith = false, int? skipItems = default, CancellationToken cancellation = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(queueName);
        VerifyMasterVersion(ApiVersions.QueueFilters);

        const string dateTimeFormat = "yyyy-MM-ddTHH:mm:ss";

        // Dates are shifted to UTC and formatted without an offset marker, so at UTC+3 a local
        // 14:30 is sent as 11:30. A missing date is sent as an empty string, and an Unspecified
        // Kind is treated as local by ToUniversalTime.
        var creationStartDateString = creationStartDate == null ? "" : creationStartDate!.Value.ToUniversalTime().ToString(dateTimeFormat);
        var creationEndDateString = creationEndDate == null ? "" : creationEndDate!.Value.ToUniversalTime().ToString(dateTimeFormat);

        reference ??= string.Empty;
        comment ??= string.Empty;
        errorComment ??= string.Empty;

        var response = await _runnerConnectionService.MasterConnector.MasterApi.GetQueueItemsByFiltersAsync(queueName, maxItems, statuses, creationStartDateString,
                                                                                                            creationEndDateString, priority, reference, comment,
                                                                                                            errorType, errorComment, useReferenceStartsWith, skipItems);
        await CheckResponse(response);

        try
        {
            // A JSON null body makes the loop throw, and the catch returns null. An empty array
            // returns an empty list.
            var queueItems = JsonConvert.DeserializeObject<List<QueueItemData>>(await response.Content.ReadAsStringAsync());

            foreach (var item in queueItems!)
            {
                PrepareDataFields(item);
            }

            return queueItems;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Shares the QueueFilters minimum version with the filter query.
    /// </summary>
    public async Task<QueueItemStatus?> GetQueueItemStatusAsync(int itemId, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyIntId(itemId);
        VerifyMasterVersion(ApiVersions.QueueFilters);
        var response = await _runnerConnectionService.MasterConnector.MasterApi.GetQueueItemStatusAsync(itemId);
        await CheckResponse(response);

        try
        {
            // The body is expected to be the status number as text, so "2" becomes the enum member
            // whose value is 2. Non-numeric text raises FormatException, which the catch turns
            // into null, and numbers with no defined member are cast without a check.
            var result = await response.Content.ReadAsStringAsync();
            return (QueueItemStatus)Convert.ToInt32(result);
        }
        catch
        {
            return null;
        }
    }

    public async Task PostponeQueueItemAsync(string itemId, DateTime postponeDate, int? priority = default, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(itemId);
        VerifyMasterVersion(ApiVersions.QueueExtended);

        // The round-trip format "O" keeps fractional seconds and, for Local or Utc values, an
        // offset or Z marker. The date is sent without converting it to UTC first.
        var postponeDateString = postponeDate.ToString("O");
        var response = await _runnerConnectionService.MasterConnector.MasterApi.PostponeElementAsync(itemId, postponeDateString, priority);
        await CheckResponse(response);
    }

    public async Task<KeyValuePair<QueueItem, QueueItemData>?> PushElementToQueueAsync(string queueName, string data, int priority, DateTime? postponeDate, DateTime? deadlineDate, string comment, string reference, bool isReferenceUnique, Dictionary<string, object>? inputData, DataTable? table, int? slaTotal, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(queueName);
        VerifyString(data);
        VerifyMasterVersion(ApiVersions.QueueExtended);

        HttpResponseMessage response;
        // Both branches require at least QueueExtended. Masters below QueueExtendedV2 use the
        // body-data endpoint, which has no parameter for inputData, table or slaTotal, so those
        // arguments go unused there.
        if (MasterVersion < ApiVersions.QueueExtendedV2)
        {
            const string dateTimeFormat = "yyyy-MM-ddTHH:mm:ss";

            // The legacy branch formats dates as given, with no UTC conversion and no offset, so
            // the master receives the caller's wall-clock time. A missing date becomes an empty
            // string.
            var postponeDateString = postponeDate.HasValue ? postponeDate!.Value.ToString(dateTimeFormat) : "";
            var deadlineDateString = deadlineDate.HasValue ? deadlineDate!.Value.ToString(dateTimeFormat) : "";

            response = await _runnerConnectionService.MasterConnector.MasterApi.PushElementToQueueFromBodyDataAsync(queueName, data, priority, postponeDateString, deadlineDateString, comment, reference, isReferenceUnique);
            await CheckResponse(response);

            try
            {
                var queueItem = JsonConvert.DeserializeObject<QueueItem>(await response.Content.ReadAsStringAsync());
                return new KeyValuePair<QueueItem, QueueItemData>(queueItem!, null!);
            }
            catch
            {
                return null;
            }
        }
        else
        {
            // Input data and table are sent as JSON text. Newtonsoft writes a DataTable as an
            // array of row objects, which PrepareDataFields later reads back into
            // TableDeserialized.
            string? serializedInputData = null;
            if (inputData != null)
            {
                serializedInputData = JsonConvert.SerializeObject(inputData);
            }

            string? serializedTable = null;
            if (table != null)
            {
                serializedTable = JsonConvert.SerializeObject(table);
            }

            // Unlike the legacy branch, dates are converted to UTC here and travel as DateTime
            // values inside the model.
            if (postponeDate.HasValue)
            {
                postponeDate = postponeDate.Value.ToUniversalTime();
            }

            if (deadlineDate.HasValue)
            {
                deadlineDate = deadlineDate.Value.ToUniversalTime();
            }

            var inputDataModel = new QueueItemPushApiInputData
            {
                QueueName = queueName,
                Data = data,
                Priority = priority,
                PostponeDate = postponeDate,
                DeadlineDate = deadlineDate,
                Comment = comment,
                Reference = reference,
                IsReferenceUnique = isReferenceUnique,
                InputData = serializedInputData,
                Table = serializedTable,
                SlaTotal = slaTotal
            };

            response = await _runnerConnectionService.MasterConnector.MasterApi.PushElementToQueueExtAsync(inputDataModel);
            await CheckResponse(response);
            try
            {
                // The reply is handled like the extended GetElementFromQueueAsync reply. It is
                // parsed, normalized by PrepareDataFields and wrapped as a QueueItem plus full
                // data, or null on any failure.
                var queueItemData = JsonConvert.DeserializeObject<QueueItemData>(await response.Content.ReadAsStringAsync());
                PrepareDataFields(queueItemData!);

                var queueItem = new QueueItem { Key = queueItemData!.Id, Value = queueItemData.Data };

                return new KeyValuePair<QueueItem, QueueItemData>(queueItem, queueItemData);
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Requires QueueExtendedV2 and runs no check on itemId. inputData goes into the model as a
    /// dictionary, not as serialized JSON text.
    /// </summary>
    public async Task ChangeElementStatusFromDraftToNew(string itemId, Dictionary<string, object>? inputData = default, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyMasterVersion(ApiVersions.QueueExtendedV2);

        var draftToNewModel = new QueueItemChangeElementStatusFromDraftToNew()
        {
            QueueItemId = itemId,
            Data = inputData
        };

        var response = await _runnerConnectionService.MasterConnector.MasterApi.ChangeElementStatusFromDraftToNew(draftToNewModel);
        await CheckResponse(response);
    }

    public async Task<KeyValuePair<QueueItem, QueueItemData>?> PushDraftElementToQueueAsync(PushDraftElementToQueueRequest pushDraftElementToQueueRequest, CancellationToken cancellationToken = default)
    {
        // Runs only a version check, throwing NotSupportedException rather than
        // LowMasterVersionException. A null MasterVersion counts as lower and throws, and no hub
        // checks run before the request is sent.
        if (MasterVersion < ApiVersions.QueueDraft)
            throw new NotSupportedException();

        var response = await _runnerConnectionService.MasterConnector.MasterApi.PushDraftToQueueAsync(pushDraftElementToQueueRequest);
        await CheckResponse(response);
        try
        {
            var queueItemData = JsonConvert.DeserializeObject<QueueItemData>(await response.Content.ReadAsStringAsync());
            PrepareDataFields(queueItemData!);

            var queueItem = new QueueItem { Key = queueItemData!.Id, Value = queueItemData.Data };

            return new KeyValuePair<QueueItem, QueueItemData>(queueItem, queueItemData);
        }
        catch
        {
            return null;
        }

    }

    /// <summary>
    /// Both the item id and the comment must hold non-whitespace text, and QueueExtended is the
    /// minimum version.
    /// </summary>
    public async Task SetCommentForQueueItemAsync(string itemId, string comment, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(itemId);
        VerifyString(comment);
        VerifyMasterVersion(ApiVersions.QueueExtended);

        var response = await _runnerConnectionService.MasterConnector.MasterApi.SetCommentForElementAsync(itemId, comment);
        await CheckResponse(response);
    }

    /// <summary>
    /// Returns the IDP result for the given id as the client returns it, passing the caller's
    /// cancellation token through.
    /// </summary>
    public async Task<string> GetFromIDPProcessAsync(string id, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyString(id);
        VerifyMasterVersion(ApiVersions.IDP);

        return await _runnerConnectionService.MasterConnector.IdpApi.GetResultItemByIdAsync(id, cancellationToken);
    }

    /// <summary>
    /// templateName goes through VerifyValue, so an empty name passes and only null throws. The
    /// file itself must be non-null.
    /// </summary>
    public async Task<string> RecognizeByTemplateAsync(string templateName, IFormFile file, CancellationToken cancelationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyValue(templateName);
        VerifyObject(file);
        VerifyMasterVersion(ApiVersions.IDP);

        return await _runnerConnectionService.MasterConnector.IdpApi.RecognizeAsync(templateName, file, cancelationToken);
    }

    public async Task<string?> SendToIDPProcessAsync(string processName, IFormFile file, CancellationToken cancellationToken = default)
    {
        VerifyHubConnection();
        VerifyConnectionState();
        VerifyValue(processName);
        VerifyObject(file);
        VerifyMasterVersion(ApiVersions.IDP);

        return await _runnerConnectionService.MasterConnector.IdpApi.FilesAsync(processName, file);
    }

    /// <summary>
    /// Does not contact the master. It returns a canceled task when the token is already canceled,
    /// and otherwise a completed task holding false.
    /// </summary>
    public Task<bool> CheckSoftStopFlag(CancellationToken cancellationToken = default)
    {
        if (cancellationToken.IsCancellationRequested)
            return Task.FromCanceled<bool>(cancellationToken);

        return Task.FromResult(false);
    }

    /// <inheritdoc />
    public async Task<string> AddAnAttachmentAsync(string itemId, string filePath, CancellationToken cancellationToken = default)
    {
        // A null item id or file path throws ArgumentNullException before any connection check.
        // Attachment methods then require the queue connection instead of the hub connection, with
        // QueueItems as the minimum version.
        ArgumentNullException.ThrowIfNull(itemId);
        ArgumentNullException.ThrowIfNull(filePath);

        VerifyQueueConnection();
        VerifyMasterVersion(ApiVersions.QueueItems);

        if (_runnerConnectionService.QueueConnection == null)
            throw new InvalidOperationException(CSharpRes.QueueConnection_IsNull);

        // The string in the response is itself parsed as a JSON string, so the text "\"abc\""
        // yields abc. A null string, or a null parse result, throws InvalidOperationException with
        // a localized message.
        var response = await _runnerConnectionService.QueueConnection.AddAnAttachmentAsync(itemId, filePath, cancellationToken);
        return JsonConvert.DeserializeObject<string>(response.GetString() ?? throw new InvalidOperationException(CSharpRes.QueueConnection_Response_NoString))
            ?? throw new InvalidOperationException(CSharpRes.QueueConnection_Response_DeserializeError);
    }

    /// <inheritdoc />
    public async Task DeleteAttachmentFileFromQueueItem(string itemId, string attachmentId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(itemId);
        ArgumentNullException.ThrowIfNull(attachmentId);

        VerifyQueueConnection();
        VerifyMasterVersion(ApiVersions.QueueItems);

        if (_runnerConnectionService.QueueConnection == null)
            throw new InvalidOperationException(CSharpRes.QueueConnection_IsNull);

        await _runnerConnectionService.QueueConnection.DeleteAttachmentFileFromQueueItem(itemId, attachmentId, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<IAsyncEnumerable<byte[]>> DownloadAttachmentFromQueueItemAsync(string itemId, string attachmentId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(itemId);
        ArgumentNullException.ThrowIfNull(attachmentId);

        VerifyQueueConnection();
        VerifyMasterVersion(ApiVersions.QueueItems);

        if (_runnerConnectionService.QueueConnection == null)
            throw new InvalidOperationException(CSharpRes.QueueConnection_IsNull);

        return await _runnerConnectionService.QueueConnection.DownloadAttachmentFromQueueItemAsync(itemId, attachmentId, cancellationToken);
    }

    /// <inheritdoc />
    public async Task<IEnumerable<QueueItemAttachmentFileModel>> GetAttachmentFilesFromQueueItemAsync(string itemId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(itemId);

        VerifyQueueConnection();
        VerifyMasterVersion(ApiVersions.QueueItems);

        if (_runnerConnectionService.QueueConnection == null)
            throw new InvalidOperationException(CSharpRes.QueueConnection_IsNull);

        // The ToString text of the result is parsed as a JSON array of attachment models. A JSON
        // null parses to null and raises InvalidOperationException.
        return JsonConvert.DeserializeObject<IEnumerable<QueueItemAttachmentFileModel>>((await _runnerConnectionService.QueueConnection.GetAttachmentFilesFromQueueItemAsync(itemId, cancellationToken)).ToString())
            ?? throw new InvalidOperationException(CSharpRes.QueueConnection_Response_DeserializeError);
    }

    /// <inheritdoc />
    public async Task<string> SetAttachAnAttachment(string itemId, string attachmentId, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(itemId);
        ArgumentNullException.ThrowIfNull(attachmentId);

        VerifyQueueConnection();
        VerifyMasterVersion(ApiVersions.QueueItems);

        if (_runnerConnectionService.QueueConnection == null)
            throw new InvalidOperationException(CSharpRes.QueueConnection_IsNull);

        var response = await _runnerConnectionService.QueueConnection.SetAttachAnAttachmentAsync(itemId, attachmentId, cancellationToken);
        return JsonConvert.DeserializeObject<string>(response.GetString() ?? throw new InvalidOperationException(CSharpRes.QueueConnection_Response_NoString))
            ?? throw new InvalidOperationException(CSharpRes.QueueConnection_Response_DeserializeError);
    }

    #region Private

    /// <summary>
    /// Zero passes; only negative ids throw ArgumentOutOfRangeException.
    /// </summary>
    private static void VerifyIntId(int id)
    {
        if (id < 0)
            throw new ArgumentOutOfRangeException(nameof(id));
    }

    private static void VerifyDataKey(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            throw new ArgumentException("'key' cannot be null or whitespace.", nameof(key));
    }

    private static void VerifyValue(string? value)
    {
        if (value == null)
            throw new ArgumentException("'value' cannot be null", nameof(value));
    }

    /// <summary>
    /// Uses null-conditional access, so a missing hub also fails here. Any state other than
    /// Connected, such as Reconnecting, throws NotConnectedToMasterException.
    /// </summary>
    private void VerifyConnectionState()
    {
        if (_runnerConnectionService.MasterConnector.HubConnection?.State != HubConnectionState.Connected)
            throw new NotConnectedToMasterException();
    }

    private void VerifyHubConnection()
    {
        if (_runnerConnectionService.MasterConnector.HubConnection == null)
            throw new NotConnectedToMasterException();
    }

    /// <summary>
    /// Version's comparison operator ranks null below every version. An unknown master version
    /// therefore throws LowMasterVersionException carrying the version that was required.
    /// </summary>
    private void VerifyMasterVersion(Version apiVersionRequired)
    {
        if (MasterVersion! < apiVersionRequired)
            throw new LowMasterVersionException(apiVersionRequired);
    }

    /// <summary>
    /// Rejects null, empty and whitespace-only text. The exception always names the parameter id,
    /// whichever argument was checked.
    /// </summary>
    private void VerifyString(string? id)
    {
        if (string.IsNullOrWhiteSpace(id))
            throw new ArgumentException("'id' cannot be null or whitespace.", nameof(id));
    }

    private static void VerifyObject(object? obj)
    {
        if (obj == null)
            throw new ArgumentException("'obj' cannot be null", nameof(obj));
    }

    private void VerifyQueueConnection()
    {
        if (_runnerConnectionService.QueueConnection == null)
            throw new NotConnectedToMasterException();
    }

    /// <summary>
    /// The body is read before the status check so it can feed the message. On failure only the
    /// text before the first CRLF is kept, so "Queue not found\r\nat ..." becomes "Queue not
    /// found", and the status exception becomes the inner exception. A body without a CRLF is used
    /// whole.
    /// </summary>
    private async Task CheckResponse(HttpResponseMessage response)
    {
        var responseString = await response.Content.ReadAsStringAsync();
        try
        {
            response.EnsureSuccessStatusCode();
        }
        catch (Exception e)
        {
            throw new Exception(responseString.Split("\r\n")[0], e);
        }
    }

    /// <summary>
    /// Fills the parsed forms of the three JSON text fields and shifts the timestamps to local
    /// time, changing the passed object in place.
    /// </summary>
    private void PrepareDataFields(QueueItemData queueItemData)
    {
        if (!string.IsNullOrEmpty(queueItemData.InputData))
        {
            // A malformed field is skipped silently and its parsed property is left as it was. One
            // bad field therefore blocks neither the other fields nor the time conversion.
            try
            {
                queueItemData.InputDataDeserialized = JsonConvert.DeserializeObject<Dictionary<string, object>>(queueItemData.InputData);
            }
            catch
            {

            }
        }

        if (!string.IsNullOrEmpty(queueItemData.OutputData))
        {
            try
            {
                queueItemData.OutputDataDeserialized = JsonConvert.DeserializeObject<Dictionary<string, object>>(queueItemData.OutputData);
            }
            catch
            { }
        }

        if (!string.IsNullOrEmpty(queueItemData.Table))
        {
            try
            {
                queueItemData.TableDeserialized = JsonConvert.DeserializeObject<DataTable>(queueItemData.Table);
            }
            catch
            { }
        }

        // ToLocalTime treats an Unspecified value as UTC, so a CreationTime of 09:00 becomes 11:00
        // at UTC+2. Its result has Kind Local, and Local values stay unchanged, so a second pass
        // over the same object does not shift them again.
        queueItemData.CreationTime = queueItemData.CreationTime.ToLocalTime();

        if (queueItemData.DeadlineDate.HasValue)
        {
            queueItemData.DeadlineDate = queueItemData.DeadlineDate.Value.ToLocalTime();
        }

        if (queueItemData.LastRetryTime.HasValue)
        {
            queueItemData.LastRetryTime = queueItemData.LastRetryTime.Value.ToLocalTime();
        }

        if (queueItemData.PostponeDate.HasValue)
        {
            queueItemData.PostponeDate = queueItemData.PostponeDate.Value.ToLocalTime();
        }

        if (queueItemData.ProcessEndTime.HasValue)
        {
            queueItemData.ProcessEndTime = queueItemData.ProcessEndTime.Value.ToLocalTime();
        }

        if (queueItemData.ProcessStartTime.HasValue)
        {
            queueItemData.ProcessStartTime = queueItemData.ProcessStartTime.Value.ToLocalTime();
        }
    }
    #endregion
}
