using Activities.Email.Models;
using VALVINOR.Core.Attributes;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Activities.Email.Properties;

namespace Activities.Email
{
    /// <summary>
    /// Activity class (Obtaining Email message)
    /// </summary>
    [LocalizableScreenName("GetIMapMailMessages_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("GetIMapMailMessages_Representation", typeof(Resources))]
    [LocalizableDescription("GetIMapMailMessages_Description", typeof(Resources))]
    [LocalizablePath("GetIMapMailMessages_Path", typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), new string[] { "GetIMapMailMessages_Option0", "GetIMapMailMessages_Option1" })]
    [LocalizableOptionsDescriptions(typeof(Resources), new string[] { "GetIMapMailMessages_Option0_Description", "GetIMapMailMessages_Option1_Description" })]
    [Image(typeof(GetIMapMailMessages), "Activities.Email.Icons.email_get.png")]
    [PathIndex(new int[] { 70, 10 })]
    public class GetIMapMailMessages : VALVINOR.Core.Activity
    {
        #region activity_Attributes

        /// <summary>
        /// Gets or sets the Server port
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_Port_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_Port_Description", typeof(Resources))]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the server use SSL
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_Ssl_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_Ssl_Description", typeof(Resources))]
        public bool Ssl { get; set; } = true;

        /// <summary>
        /// Gets or sets the Server address
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_Server_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_Server_Description", typeof(Resources))]
        [IsRequired]
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets the email address
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_Email_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_Email_Description", typeof(Resources))]
        [IsRequired]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the email password
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_Password_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_Password_Description", typeof(Resources))]
        [VALVINOR.Core.Attributes.Options(new int[] { 0 })]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the secure Password
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_SecurePassword_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_SecurePassword_Description", typeof(Resources))]
        [VALVINOR.Core.Attributes.Options(new int[] { 0 })]
        public SecureString SecurePassword { get; set; }

        /// <summary>
        /// Gets or sets the Azure Application client Id
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_ClientID_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_ClientID_Description", typeof(Resources))]
        [VALVINOR.Core.Attributes.Options(new int[] { 1 })]
        [IsRequired]
        public string ClientID { get; set; }

        /// <summary>
        /// Gets or sets the Azure tenant Id
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_TenantID_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_TenantID_Description", typeof(Resources))]
        [VALVINOR.Core.Attributes.Options(new int[] { 1 })]
        [IsRequired]
        public string TenantID { get; set; }

        /// <summary>
        /// Gets or sets folder name to retrieve the messages.
        /// If the property is not set, then retrieves messages from the server Inbox.
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_FolderName_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_FolderName_Description", typeof(Resources))]
        public string FolderName { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of emails. By default, all mail messages are retrieved from the selected folder
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_MaxItems_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_MaxItems_Description", typeof(Resources))]
        public int MaxItems { get; set; } = -1;

        /// <summary>
        /// Gets or sets a value indicating whether messages retrieved only unread
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_OnlyUnReadMessages_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_OnlyUnReadMessages_Description", typeof(Resources))]
        [IsRequired]
        public bool OnlyUnReadMessages { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether messages are marked as read
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_MarkAsRead_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_MarkAsRead_Description", typeof(Resources))]
        public bool MarkAsRead { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether messages are marked as unread
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_MarkAsUnRead_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_MarkAsUnRead_Description", typeof(Resources))]
        public bool MarkAsUnRead { get; set; }

        /// <summary>
        /// Gets or sets the start date of the filter. If the parameter is omitted, messages are not filtered from this day.
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_SinceDate_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_SinceDate_Description", typeof(Resources))]
        public string SinceDate { get; set; }

        /// <summary>
        /// Gets or sets the end date of the filter. If the parameter is omitted, messages are filtered until now.
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_ToDate_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_ToDate_Description", typeof(Resources))]
        public string ToDate { get; set; }

        /// <summary>
        /// Gets a list of email MimeMessages
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_Messages_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_Messages_Description", typeof(Resources))]
        [IsRequired]
        [IsOut]
        public List<MimeMessage> Messages { get; set; }

        /// <summary>
        /// Gets or sets IMAP server connection timeout.
        /// </summary>
        [LocalizableScreenName("IMapMailMessages_TimeOut_ScreenName", typeof(Resources))]
        [LocalizableDescription("IMapMailMessages_TimeOut_Description", typeof(Resources))]
        public int TimeOut { get; set; }
        #endregion activity_Attributes

        #region Help_Methods
        /// <summary>
        /// Executes main logic of the activity
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Marking as read and marking as unread would cancel each other out, so setting both
            // is rejected before any connection is made.
            if (MarkAsUnRead && MarkAsRead)
                throw new ArgumentException(Resources.GetIMapMailMessages_Error_asReadOrUnRead);

            var options = new ImapConnectionOptions()
            {
                Port = Port,
                Server = Server,
                Ssl = Ssl,
                Email = Email,
                Password = Password,
                SecurePassword = SecurePassword,
                ClientID = ClientID,
                TenantID = TenantID,
                TimeOut = TimeOut,
            };
            // Option 1 uses OAuth2 with ClientID and TenantID. Any other option logs in with the
            // password.
            options.IsOAuthOption = optionID == 1;
            // The context records the current stage, so a timeout message can say which step was
            // running.
            var operationContext = new ImapOperationContext { Activity = this };
            // The activity API is synchronous, so the async IMAP work is blocked on here.
            // Exceptions come out unwrapped rather than as AggregateException.
            ImapMailActivityHelper.PerformImapActionAsync(options, operationContext, async (client, mergedToken) =>
            {
                operationContext.CurrentStage = Resources.IMapMailMessages_Stage_OpeningFolder;
                // An empty or null FolderName means the Inbox. Any other name is looked up on the
                // server and must exist.
                var folder = string.IsNullOrEmpty(FolderName)
                    ? client.Inbox
                    : await client.GetFolderAsync(FolderName, mergedToken);
                // Read-write access is needed because the Seen flag may be changed below.
                await folder.OpenAsync(MailKit.FolderAccess.ReadWrite, mergedToken);
                operationContext.CurrentStage = Resources.IMapMailMessages_Stage_ReceivingMessageSummaries;
                var messageSummaries = await ReceiveMesssagesAsync(folder, mergedToken);
                operationContext.CurrentStage = Resources.IMapMailMessages_Stage_UpdatingMessageFlags;

                // Flags are changed before the messages are downloaded, so the flag change follows
                // the filtered summary list, not the downloaded messages.
                if (MarkAsRead)
                    foreach (var item in messageSummaries)
                        await folder.AddFlagsAsync(item.UniqueId, MessageFlags.Seen, true, mergedToken);

                 if (MarkAsUnRead)
                    foreach (var item in messageSummaries)
                        await folder.RemoveFlagsAsync(item.UniqueId, MessageFlags.Seen, true, mergedToken);

                operationContext.CurrentStage = Resources.IMapMailMessages_Stage_DownloadingMessages;
                // The capacity is preset from the summary count, because exactly one message is
                // downloaded per summary.
                Messages = new List<MimeMessage>(messageSummaries.Count);
                foreach (var item in messageSummaries)
                    Messages.Add(await folder.GetMessageAsync(item.UniqueId, mergedToken));

                operationContext.CurrentStage = Resources.IMapMailMessages_Stage_ClosingFolder;
                // Passing false closes the folder without expunging, so messages marked as deleted
                // stay on the server.
                await folder.CloseAsync(false, mergedToken);
            }).GetAwaiter().GetResult();

        }

        // Returns the summaries that remain after the unread, date and MaxItems filters are
        // applied, in that order. MaxItems is applied last, so it limits the already filtered
        // list.
        private async Task<List<IMessageSummary>> ReceiveMesssagesAsync(IMailFolder folder, CancellationToken token)
        {
            //  The fields that need to be retrieved by MailKit
            var itemsToExtract = MessageSummaryItems.UniqueId;      

            #region  Filter
            // With no SinceDate, the lower bound is the Unix epoch, so no message is excluded at
            // that end. A SinceDate is parsed with the current culture, and text that cannot be
            // parsed throws FormatException.
            var startDate = (SinceDate == null) ? new DateTime(1970,
                1, 1,
                0, 0, 0,
                DateTimeKind.Utc) : DateTime.Parse(SinceDate);

            // With no ToDate, the upper bound is the local time when the fetch runs.
            var lastDate = (ToDate == null) ? DateTime.Now : DateTime.Parse(ToDate);
            //Add date to option fetch
            if (SinceDate != null || ToDate != null) itemsToExtract |= MessageSummaryItems.InternalDate;


            //Add search for unread
            var query = OnlyUnReadMessages ? SearchQuery.NotSeen : null;

            // FetchAsync(0, -1) covers every message in the folder. With the unread filter on,
            // only the UIDs returned by the server search are fetched.
            var messageSummaries = query == null ? 
                await folder.FetchAsync(0, -1, itemsToExtract, token) :
                await folder.FetchAsync(await folder.SearchAsync(query, token), itemsToExtract, token);

            //Filter by date since to date
            if (SinceDate != null || ToDate != null) messageSummaries = messageSummaries.Where(m => m.Date >= startDate && m.Date <= lastDate).ToList();
            
            //Cut list for number messages
            if (MaxItems > 0) messageSummaries = messageSummaries.Take(MaxItems).ToList();

            #endregion Filter


            return messageSummaries.ToList();
        }
        #endregion Help_Methods
    }
}
