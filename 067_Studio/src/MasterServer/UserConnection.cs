using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text.Json;
using System.Collections.Immutable;
using Core.Master.Projects;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ReactiveUI;
using System.Threading;
using System.Threading.Tasks;
using Activities.Queues.Enums;
using MasterApiVersions;
using ObsaNex.MasterConnection.MasterConnectors;
using ObsaNex.MasterConnection.QueueHost;
using Runner.Core.Models;
using VALVINOR.Master;
using VALVINOR.Master.Data;
using VALVINOR.Master.Enum;
using VALVINOR.Master.Projects;
using VALVINOR.Master.Queues;
using VALVINOR.Master.Templates;

namespace Studio.MasterServer
{
	/// <summary>
	/// The Studio user's connection to the Master server (one per application), on 041's MasterConnector.
	/// Data values, credentials, queues, projects and templates go to the server through 041's client, queue item attachments
	/// through 064's attachment hub (as the Runner's connection does); the template calls nobody makes throw NotSupportedException.
	/// </summary>
	public sealed class UserConnection : ReactiveObject, IMasterConnection, IMasterProjects
	{
		private MasterConnector? _connector;

		private IQueueHubConnection? _queue;

		private UserConnection()
		{
		}

		public static UserConnection Instance { get; } = new();

		private ConnectionStatus _status = ConnectionStatus.NotConnected;

		/// <summary>Raises PropertyChanged, so views follow the connection.</summary>
		public ConnectionStatus Status
		{
			get => _status;
			private set => this.RaiseAndSetIfChanged(ref _status, value);
		}

		public Version MasterVersion => _connector?.MasterVersion!;

		public string ServerAddress { get; private set; } = string.Empty;

		public string UserName { get; private set; } = string.Empty;

		/// <summary>Replaces any current connection with one to the credentials' server, as their user.</summary>
		public async Task ConnectAsync(MasterCredentials credentials, CancellationToken cancellationToken = default)
		{
			Disconnect();
			var address = credentials.ServerAddress.EndsWith('/') ? credentials.ServerAddress : credentials.ServerAddress + "/";
			var connector = new MasterConnector(new Uri(address), credentials.UserName, credentials.RawPassword);
			Status = ConnectionStatus.Connecting;
			IQueueHubConnection? queue = null;
			try
			{
				using var registration = cancellationToken.Register(() => connector.ConnectionCancellationTokenSource.Cancel());
				await connector.RequestTokenAsync();
				if (connector.AccessToken == null)
					throw new UnauthorizedAccessException(credentials.UserName);
				await connector.ConnectAsync();
				// As the Runner: the attachment hub is started only on a Master that serves queue items.
				if (connector.MasterVersion >= ApiVersions.QueueItems)
				{
					queue = new QueueHubApiConnectionFactory(new HttpClient(), new Uri(address), credentials.UserName, credentials.RawPassword).GetHostHubConnection();
					await queue.StartAsync(cancellationToken);
				}
			}
			catch
			{
				Status = ConnectionStatus.NotConnected;
				throw;
			}

			// Master dependency downloads (dependency manager, 009's LocalDependencyService) go through this client.
			if (Splat.Locator.Current.GetService(typeof(ObsaNex.Nuget.IHttpClientService)) is ObsaNex.Nuget.IHttpClientService http)
			{
				http.SetBaseUrl(address);
				http.SetBearerToken(connector.AccessToken);
			}

			_connector = connector;
			_queue = queue;
			ServerAddress = credentials.ServerAddress;
			UserName = credentials.UserName;
			Status = ConnectionStatus.Connected;
		}

		public void Disconnect()
		{
			var connector = _connector;
			var queue = _queue;
			_connector = null;
			_queue = null;
			Status = ConnectionStatus.NotConnected;
			ServerAddress = string.Empty;
			UserName = string.Empty;
			connector?.DisconnectAsync().GetAwaiter().GetResult();
			queue?.DisposeAsync().AsTask().GetAwaiter().GetResult();
		}

		private MasterConnector Connector => _connector ?? throw new InvalidOperationException("Not connected to the Master server.");

		private IMasterApi Api => Connector.MasterApi;

		private IQueueHubConnection Queue => _queue ?? throw new InvalidOperationException("Not connected to the Master server's attachment hub.");

		public Task<string> GetValueByIdAsync(int id, CancellationToken cancellationToken = default) => Api.GetValueByIdAsync(id);

		public Task<string> GetValueByKeyAsync(string key, CancellationToken cancellationToken = default) => Api.GetValueByKeyAsync(key);

		public Task<string> GetCredentialByIdAsync(int id, CancellationToken cancellationToken = default) => Api.GetCredentialByIdAsync(id);

		public Task<string> GetCredentialByKeyAsync(string key, CancellationToken cancellationToken = default) => Api.GetCredentialByKeyAsync(key);

		public Task SetValueByIdAsync(int id, string value, CancellationToken cancellationToken = default) => Api.SetValueByIdAsync(id, value);

		public Task SetValueByKeyAsync(string key, string value, CancellationToken cancellationToken = default) => Api.SetValueByKeyAsync(key, value);

		public Task UpdateDataByIdAsync(int dataId, string value, DataType type, string description = null, CancellationToken cancellationToken = default) =>
			Api.UpdateDataByIdAsync(dataId, value, description, type);

		public Task UpdateOrCreateDataByKeyAsync(string key, string value, DataType type, string description = null, CancellationToken cancellationToken = default) =>
			Api.UpdateOrCreateDataByKeyAsync(key, value, description, type);

		/// <summary>A failed reply throws with the first line of its body as the message.</summary>
		private static async Task<HttpResponseMessage> Checked(Task<HttpResponseMessage> request)
		{
			var response = await request;
			if (!response.IsSuccessStatusCode)
				throw new HttpRequestException((await response.Content.ReadAsStringAsync()).Split("\r\n")[0], null, response.StatusCode);
			return response;
		}

		private static async Task<T> Read<T>(Task<HttpResponseMessage> request) =>
			JsonConvert.DeserializeObject<T>(await (await Checked(request)).Content.ReadAsStringAsync(), new VersionConverter())!;

		/// <summary>An item of the extended queue API: its JSON fields read, and the key/value pair activities take.</summary>
		private static async Task<KeyValuePair<QueueItem, QueueItemData>?> ReadItem(Task<HttpResponseMessage> request)
		{
			var response = await Checked(request);
			var json = await response.Content.ReadAsStringAsync();
			if (string.IsNullOrEmpty(json))
				return null;
			var data = JsonConvert.DeserializeObject<QueueItemData>(json)!;
			Prepare(data);
			return new KeyValuePair<QueueItem, QueueItemData>(new QueueItem { Key = data.Id, Value = data.Data }, data);
		}

		private static void Prepare(QueueItemData data)
		{
			if (!string.IsNullOrEmpty(data.InputData))
				data.InputDataDeserialized = JsonConvert.DeserializeObject<Dictionary<string, object>>(data.InputData);
			if (!string.IsNullOrEmpty(data.OutputData))
				data.OutputDataDeserialized = JsonConvert.DeserializeObject<Dictionary<string, object>>(data.OutputData);
		}

		// Single-template queries have no call in 041's client.
		private static NotSupportedException NotSupported() => new("Not supported by the Studio Master connection.");

		public Task<KeyValuePair<QueueItem, QueueItemData>?> GetElementFromQueueAsync(string queueName, string reference, int? priority, string comment,
			bool useReferenceStartsWith, CancellationToken cancellationToken = default) =>
			ReadItem(Api.GetElementFromQueueExtAsync(queueName, reference, priority, comment, useReferenceStartsWith));

		public Task<KeyValuePair<QueueItem, QueueItemData>?> PushElementToQueueAsync(string queueName, string data, int priority, DateTime? postponeDate,
			DateTime? deadlineDate, string comment, string reference, bool isReferenceUnique, Dictionary<string, object> inputData, DataTable table,
			int? slaTotal, CancellationToken cancellationToken = default) =>
			ReadItem(Api.PushElementToQueueExtAsync(new QueueItemPushApiInputData
			{
				QueueName = queueName,
				Data = data,
				Priority = priority,
				PostponeDate = postponeDate?.ToUniversalTime(),
				DeadlineDate = deadlineDate?.ToUniversalTime(),
				Comment = comment,
				Reference = reference,
				IsReferenceUnique = isReferenceUnique,
				InputData = inputData == null ? null : JsonConvert.SerializeObject(inputData),
				Table = table == null ? null : JsonConvert.SerializeObject(table),
				SlaTotal = slaTotal
			}));

		public Task<KeyValuePair<QueueItem, QueueItemData>?> PushDraftElementToQueueAsync(PushDraftElementToQueueRequest pushDraftElementToQueueRequest,
			CancellationToken cancellationToken = default) => ReadItem(Api.PushDraftToQueueAsync(pushDraftElementToQueueRequest));

		public Task ConfirmElementOfQueueAsync(string itemId, bool isSuccess, string errorComment, int? errorType, string errorDetails,
			Dictionary<string, object> outputData, CancellationToken cancellationToken = default) =>
			Connector.QueueApi.ConfirmQueueItemProcessFinishExtAsync(new QueueItemConfirmApiInputData
			{
				Id = int.Parse(itemId),
				IsSuccess = isSuccess,
				ErrorComment = errorComment,
				ErrorType = (QueueItemErrorType?)errorType,
				ErrorDetails = errorDetails,
				OutputData = outputData == null ? null : JsonConvert.SerializeObject(outputData)
			}, cancellationToken);

		public Task CancelElementOfQueueAsync(string itemId, string comment, CancellationToken cancellationToken = default) =>
			Checked(Api.CancelQueueItemAsync(itemId, comment));

		public async Task<List<QueueItemData>> GetQueueElementsByFilters(string queueName, int? maxItems = 100, string statuses = "new",
			DateTime? creationStartDate = default, DateTime? creationEndDate = default, int? priority = default, string reference = default,
			string comment = default, QueueItemErrorType? errorType = default, string errorComment = default,
			bool? useReferenceStartsWith = false, int? skipItems = default, CancellationToken cancellation = default)
		{
			const string format = "yyyy-MM-ddTHH:mm:ss";
			var items = await Read<List<QueueItemData>>(Api.GetQueueItemsByFiltersAsync(queueName, maxItems, statuses,
				creationStartDate?.ToUniversalTime().ToString(format) ?? "", creationEndDate?.ToUniversalTime().ToString(format) ?? "", priority,
				reference ?? "", comment ?? "", errorType, errorComment ?? "", useReferenceStartsWith, skipItems));
			items.ForEach(Prepare);
			return items;
		}

		public Task SetCommentForQueueItemAsync(string itemId, string comment, CancellationToken cancellationToken = default) =>
			Checked(Api.SetCommentForElementAsync(itemId, comment));

		public Task PostponeQueueItemAsync(string itemId, DateTime postponeDate, int? priority = default, CancellationToken cancellationToken = default) =>
			Checked(Api.PostponeElementAsync(itemId, postponeDate.ToString("O"), priority));

		public async Task<QueueItemStatus?> GetQueueItemStatusAsync(int itemId, CancellationToken cancellationToken = default) =>
			(QueueItemStatus)int.Parse(await (await Checked(Api.GetQueueItemStatusAsync(itemId))).Content.ReadAsStringAsync());

		public Task ChangeElementStatusFromDraftToNew(string itemId, Dictionary<string, object> inputData = default,
			CancellationToken cancellationToken = default) =>
			Checked(Api.ChangeElementStatusFromDraftToNew(new QueueItemChangeElementStatusFromDraftToNew { QueueItemId = itemId, Data = inputData }));

		/// <summary>The hub returns a JSON-encoded string, so it is decoded a second time.</summary>
		private static string ReadString(JsonElement response) => JsonConvert.DeserializeObject<string>(response.GetString()!)!;

		public async Task<string> AddAnAttachmentAsync(string itemId, string filePath, CancellationToken cancellationToken = default) =>
			ReadString(await Queue.AddAnAttachmentAsync(itemId, filePath, cancellationToken));

		public Task DeleteAttachmentFileFromQueueItem(string itemId, string attachmentId, CancellationToken cancellationToken = default) =>
			Queue.DeleteAttachmentFileFromQueueItem(itemId, attachmentId, cancellationToken);

		public Task<IAsyncEnumerable<byte[]>> DownloadAttachmentFromQueueItemAsync(string itemId, string attachmentId,
			CancellationToken cancellationToken = default) => Queue.DownloadAttachmentFromQueueItemAsync(itemId, attachmentId, cancellationToken);

		public async Task<IEnumerable<QueueItemAttachmentFileModel>> GetAttachmentFilesFromQueueItemAsync(string itemId,
			CancellationToken cancellationToken = default) =>
			JsonConvert.DeserializeObject<IEnumerable<QueueItemAttachmentFileModel>>((await Queue.GetAttachmentFilesFromQueueItemAsync(itemId, cancellationToken)).ToString())!;

		public async Task<string> SetAttachAnAttachment(string itemId, string attachmentId, CancellationToken cancellationToken = default) =>
			ReadString(await Queue.SetAttachAnAttachmentAsync(itemId, attachmentId, cancellationToken));

		/// <summary>The Master lists projects as {"projects": [...]}.</summary>
		public async Task<IReadOnlyList<IProjectInfo>> GetProjectsAsync(CancellationToken cancellationToken = default) =>
			(await Read<ProjectList>(Api.GetProjectListAsync())).Projects ?? new List<ProjectInfo>();

		public async Task<IProjectInfo> GetProjectAsync(int projectId, CancellationToken cancellationToken = default) =>
			await Read<ProjectInfo>(Api.GetProjectAsync(projectId));

		public async Task<IProjectFileInfo> GetProjectFileInfoAsync(int projectId, string version, CancellationToken cancellationToken = default) =>
			await Read<ProjectFileInfo>(Api.DownloadProjectAsync(projectId.ToString(), version));

		public Task UploadProjectAsync(int projectId, string version, string entryPoint, string archiveFilePath, string description, string isActual,
			CancellationToken cancellationToken = default) =>
			Connector.ProjectApi.UploadProjectVersionAsync(projectId, entryPoint, version, description, bool.TryParse(isActual, out var actual) ? actual : null,
				archiveFilePath, cancellationToken);

		public Task UploadNewProject(string entryPoint, string name, string description, string version, string archiveFilePath,
			CancellationToken cancellationToken = default) =>
			Connector.ProjectApi.UploadProjectAsync(entryPoint, name, description, version, archiveFilePath, cancellationToken);

		public async Task<IReadOnlyList<ITemplateInfo>> GetTemplatesAsync(TemplateType projectTemplateType, CancellationToken cancellationToken = default) =>
			await Read<List<TemplateInfo>>(Api.GetTemplateListAsync(projectTemplateType));

		public Task<ITemplateInfo> GetTemplateAsync(int templateId, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<bool> CheckTemplateExistAsync(int templateId, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task UploadTemplateVersionAsync(string archivePath, int templateId, string filename, string version, string description, bool isActual,
			CancellationToken cancellationToken = default) =>
			Connector.ProjectApi.UploadTemplateVersionAsync(templateId, version, description, isActual, filename, archivePath, cancellationToken);

		public Task UploadTemplateAsync(string archivePath, string fileName, string name, TemplateType templateType, string description, string version,
			CancellationToken cancellationToken = default) =>
			Connector.ProjectApi.UploadTemplateAsync(name, templateType, description, version, fileName, archivePath, cancellationToken);

		public async Task<ITenplateFileInfo> DownloadTemplate(int templateId, string version, CancellationToken cancellationToken = default) =>
			await Read<TemplateFileInfo>(Api.DownloadTemplateAsync(templateId, version));
	}

	internal sealed class ProjectList
	{
		public List<ProjectInfo> Projects { get; set; }
	}
}
