using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Activities.Queues.Enums;
using ObsaNex.MasterConnection.MasterConnectors;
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
	/// Data values and credentials go to the server's API; queue, attachment, project and template calls have no
	/// Studio implementation here yet and throw NotSupportedException.
	/// </summary>
	public sealed class UserConnection : IMasterConnection, IMasterProjects
	{
		private MasterConnector? _connector;

		private UserConnection()
		{
		}

		public static UserConnection Instance { get; } = new();

		public ConnectionStatus Status { get; private set; } = ConnectionStatus.Disconnected;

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
			try
			{
				using var registration = cancellationToken.Register(() => connector.ConnectionCancellationTokenSource.Cancel());
				await connector.RequestTokenAsync();
				if (connector.AccessToken == null)
					throw new UnauthorizedAccessException(credentials.UserName);
				await connector.ConnectAsync();
			}
			catch
			{
				Status = ConnectionStatus.Disconnected;
				throw;
			}

			_connector = connector;
			ServerAddress = credentials.ServerAddress;
			UserName = credentials.UserName;
			Status = ConnectionStatus.Connected;
		}

		public void Disconnect()
		{
			var connector = _connector;
			_connector = null;
			Status = ConnectionStatus.Disconnected;
			ServerAddress = string.Empty;
			UserName = string.Empty;
			connector?.DisconnectAsync().GetAwaiter().GetResult();
		}

		private IMasterApi Api => _connector?.MasterApi ?? throw new InvalidOperationException("Not connected to the Master server.");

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

		// Not implemented for Studio yet.
		private static NotSupportedException NotSupported() => new("Not supported by the Studio Master connection.");

		public Task<KeyValuePair<QueueItem, QueueItemData>?> GetElementFromQueueAsync(string queueName, string reference, int? priority, string comment,
			bool useReferenceStartsWith, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<KeyValuePair<QueueItem, QueueItemData>?> PushElementToQueueAsync(string queueName, string data, int priority, DateTime? postponeDate,
			DateTime? deadlineDate, string comment, string reference, bool isReferenceUnique, Dictionary<string, object> inputData, DataTable table,
			int? slaTotal, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<KeyValuePair<QueueItem, QueueItemData>?> PushDraftElementToQueueAsync(PushDraftElementToQueueRequest pushDraftElementToQueueRequest,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task ConfirmElementOfQueueAsync(string itemId, bool isSuccess, string errorComment, int? errorType, string errorDetails,
			Dictionary<string, object> outputData, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task CancelElementOfQueueAsync(string itemId, string comment, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<List<QueueItemData>> GetQueueElementsByFilters(string queueName, int? maxItems = 100, string statuses = "new",
			DateTime? creationStartDate = default, DateTime? creationEndDate = default, int? priority = default, string reference = default,
			string comment = default, QueueItemErrorType? errorType = default, string errorComment = default,
			bool? useReferenceStartsWith = false, int? skipItems = default, CancellationToken cancellation = default) => throw NotSupported();

		public Task SetCommentForQueueItemAsync(string itemId, string comment, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task PostponeQueueItemAsync(string itemId, DateTime postponeDate, int? priority = default, CancellationToken cancellationToken = default) =>
			throw NotSupported();

		public Task<QueueItemStatus?> GetQueueItemStatusAsync(int itemId, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task ChangeElementStatusFromDraftToNew(string itemId, Dictionary<string, object> inputData = default,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<string> AddAnAttachmentAsync(string itemId, string filePath, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task DeleteAttachmentFileFromQueueItem(string itemId, string attachmentId, CancellationToken cancellationToken = default) =>
			throw NotSupported();

		public Task<IAsyncEnumerable<byte[]>> DownloadAttachmentFromQueueItemAsync(string itemId, string attachmentId,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<IEnumerable<QueueItemAttachmentFileModel>> GetAttachmentFilesFromQueueItemAsync(string itemId,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<string> SetAttachAnAttachment(string itemId, string attachmentId, CancellationToken cancellationToken = default) =>
			throw NotSupported();

		public Task<IReadOnlyList<IProjectInfo>> GetProjectsAsync(CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<IProjectInfo> GetProjectAsync(int projectId, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<IProjectFileInfo> GetProjectFileInfoAsync(int projectId, string version, CancellationToken cancellationToken = default) =>
			throw NotSupported();

		public Task UploadProjectAsync(int projectId, string version, string entryPoint, string archiveFilePath, string description, string isActual,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task UploadNewProject(string entryPoint, string name, string description, string version, string archiveFilePath,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<IReadOnlyList<ITemplateInfo>> GetTemplatesAsync(TemplateType projectTemplateType, CancellationToken cancellationToken = default) =>
			throw NotSupported();

		public Task<ITemplateInfo> GetTemplateAsync(int templateId, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<bool> CheckTemplateExistAsync(int templateId, CancellationToken cancellationToken = default) => throw NotSupported();

		public Task UploadTemplateVersionAsync(string archivePath, int templateId, string filename, string version, string description, bool isActual,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task UploadTemplateAsync(string archivePath, string fileName, string name, TemplateType templateType, string description, string version,
			CancellationToken cancellationToken = default) => throw NotSupported();

		public Task<ITenplateFileInfo> DownloadTemplate(int templateId, string version, CancellationToken cancellationToken = default) =>
			throw NotSupported();
	}
}
