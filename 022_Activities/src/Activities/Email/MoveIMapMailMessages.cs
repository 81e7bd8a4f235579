/*
 * Moves one or more already-retrieved email messages from one IMAP folder to another on the same
 * account. Execute copies the activity's connection settings into an options object, hands a
 * delegate to a shared helper, and blocks until that delegate's task finishes. The delegate
 * resolves both folders, opens the source for writing, moves the chosen message or list, then
 * closes the source without expunging. Because a MimeMessage carries no server UID,
 * MoveMessageAsync finds each message in the source folder by first narrowing candidates to a
 * two-hour date window and then matching the Message-ID header.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Activities.Email.Models;
using Activities.Email.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using MailKit;
using MailKit.Net.Imap;
using MimeKit;

namespace Activities.Email
{
    /// <summary>
    /// Moves specified email messages from one IMAP folder to another.
    /// </summary>
    [LocalizableScreenName("MoveIMapMailMessages_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("MoveIMapMailMessages_Representation", typeof(Resources))]
    [LocalizablePath("MoveIMapMailMessages_Path", typeof(Resources))]
    [Image(typeof(MoveIMapMailMessages), "Activities.Email.Icons.email_send.png")]
    [LocalizableOptionList(typeof(Resources), new[]
    {
        "MoveIMapMailMessages_Option0",
        "MoveIMapMailMessages_Option1",
        "MoveIMapMailMessages_Option2",
        "MoveIMapMailMessages_Option3",
    })]
    [LocalizableDescription("MoveIMapMailMessages_Description", typeof(Resources))]
    [PathIndex(new int[] { 70, 40 })]
    public class MoveIMapMailMessages : Activity
    {

        /// <summary>
        /// IMAP server port.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_Port_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_Port_Description", typeof(Resources))]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether option server supports SSL.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_Ssl_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_Ssl_Description", typeof(Resources))]
        public bool Ssl { get; set; } = true;

        /// <summary>
        /// IMAP server.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_Server_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_Server_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Server { get; set; }
        
        /// <summary>
        /// Email for authentification.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_Email_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_Email_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Email { get; set; }

        /// <summary>
        /// Password for authentification.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_Password_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_Password_Description", typeof(Resources))]
        [Options(new[] { 0, 1 })]
        public string? Password { get; set; }

        /// <summary>
        /// Secure password for authentification.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_SecurePassword_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_SecurePassword_Description", typeof(Resources))]
        [Options(new[] { 0, 1 })]
        public SecureString? SecurePassword { get; set; }
        
        /// <summary>
        /// ClientID for OAuth2 authentification.
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_ClientID_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_ClientID_Description", typeof(Resources))]
        [Options(new[] { 2, 3 })]
        [IsRequired(true)]
        public string ClientID { get; set; }

        /// <summary>
        /// TenantID for OAuth2 authentication.
        /// </summary>
        [LocalizableScreenName("GetIMapMailMessages_TenantID_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetIMapMailMessages_TenantID_Description", typeof(Resources))]
        [Options(new[] { 2, 3 })]
        [IsRequired(true)]
        public string TenantID { get; set; }

        /// <summary>
        /// Gets or sets the folder name from which messages will be moved.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_FromFolderName_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_FromFolderName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string FromFolderName { get; set; }

        /// <summary>
        /// Gets or sets the folder name to which messages will be moved.
        /// </summary>
        [LocalizableScreenName("MoveIMapMailMessages_ToFolderName_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_ToFolderName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ToFolderName { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message to move.
        /// </value>
        [LocalizableScreenName("MoveIMapMailMessages_MessagesSummary_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_MessagesSummary_Description", typeof(Resources))]
        [Options(new[] { 0, 2 })]
        [IsRequired(true)]
        public MimeMessage MessagesSummary { get; set; }


        /// <summary>
        /// Gets or sets the list of messages to move.
        /// </summary>
        /// <value>
        /// List of messages to move.
        /// </value>
        [LocalizableScreenName("MoveIMapMailMessages_ListOfMessagesSummary_ScreenName", typeof(Resources))]
        [LocalizableDescription("MoveIMapMailMessages_ListOfMessagesSummary_Description", typeof(Resources))]
        [Options(new[] { 1, 3 })]
        [IsRequired(true)]
        public List<MimeMessage>? ListOfMessagesSummary { get; set; }

        /// <summary>
        /// Gets or sets the time to wait before the connection times out
        /// </summary>
        [LocalizableScreenName("IMapMailMessages_TimeOut_ScreenName", typeof(Resources))]
        [LocalizableDescription("IMapMailMessages_TimeOut_Description", typeof(Resources))]
        public int TimeOut { get; set; }

        // The option ID picks both the sign-in mode and how many messages are moved, matching the
        // Options attributes on the properties: 0 is password with one message, 1 is password with
        // a list, 2 is OAuth with one message, 3 is OAuth with a list.
        public override void Execute(int? optionID)
        {
            // Every connection setting is passed through unchanged. Only the OAuth flag is
            // derived: it is true for options 2 and 3 and false for 0, 1 or a null option.
            ImapConnectionOptions connectionOptions = new ImapConnectionOptions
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
                IsOAuthOption = optionID == 2 || optionID == 3,
            };

            // The same context object is captured by the delegate below, which writes a stage name
            // into it before each server step.
            ImapOperationContext progressContext = new ImapOperationContext
            {
                Activity = this,
            };

            // The helper is given the options, the context and an async delegate that receives a
            // client and a token. The returned task is blocked on, so Execute returns only once
            // the move has finished or failed, and exceptions surface directly instead of being
            // wrapped.
            ImapMailActivityHelper.PerformImapActionAsync(connectionOptions, progressContext, async (client, mergedToken) =>
            {
                // Both folders are looked up by name before anything is opened. A missing
                // destination therefore fails before the source folder is touched.
                _ = progressContext.CurrentStage = Resources.IMapMailMessages_Stage_RetrievingSourceFolder;
                IMailFolder folderFrom = await client.GetFolderAsync(FromFolderName, mergedToken).ConfigureAwait(false);
                _ = progressContext.CurrentStage = Resources.IMapMailMessages_Stage_RetrievingDestinationFolder;
                IMailFolder folderTo = await client.GetFolderAsync(ToFolderName, mergedToken).ConfigureAwait(false);
                _ = progressContext.CurrentStage = Resources.IMapMailMessages_Stage_OpeningFolder;
                // Only the source is opened, and it must be opened writable because moving removes
                // messages from it. The destination is used just as the target of the move.
                await folderFrom.OpenAsync(FolderAccess.ReadWrite, mergedToken).ConfigureAwait(false);

                _ = progressContext.CurrentStage = Resources.IMapMailMessages_Stage_MovingMessages;
                // Options 0 and 2 move the single MessagesSummary. Any other value, including 1, 3
                // or null, takes the list branch.
                if (optionID is 0 or 2)
                {
                    await MoveMessageAsync(folderFrom, folderTo, MessagesSummary, mergedToken).ConfigureAwait(false);
                }
                else
                {
                    // Messages are moved one after another in list order. Each call fetches the
                    // source folder's summaries again, so the UIDs it sees reflect earlier moves.
                    foreach (MimeMessage message in ListOfMessagesSummary)
                    {
                        await MoveMessageAsync(folderFrom, folderTo, message, mergedToken).ConfigureAwait(false);
                    }
                }

                _ = progressContext.CurrentStage = Resources.IMapMailMessages_Stage_ClosingFolder;
                // Passing false closes the folder without expunging it.
                await folderFrom.CloseAsync(false, mergedToken).ConfigureAwait(false);
            }).GetAwaiter().GetResult();
        }

        // Resolves a parsed message back to its server UID in two fetches: a cheap date-based
        // filter over the whole folder, then a header fetch limited to those candidates. It throws
        // when nothing matches.
        private static async Task MoveMessageAsync(IMailFolder folderFrom, IMailFolder folderTo, MimeMessage message, CancellationToken token)
        {
            MessageSummaryItems items = MessageSummaryItems.UniqueId | MessageSummaryItems.InternalDate;
            // The window is one hour either side of the message's own Date header. For example, a
            // message dated 10:30 keeps summaries dated strictly after 09:30 and strictly before
            // 11:30.
            DateTimeOffset dateBefore = message.Date.AddHours(-1);
            DateTimeOffset dateAfter = message.Date.AddHours(+1);

            // The range 0 to -1 asks for summaries from the first message through the last,
            // requesting only UID and date to keep the folder-wide fetch small.
            IList<UniqueId> ides = (await folderFrom.FetchAsync(0, -1, items, token).ConfigureAwait(false))
            .Where(x => x.Date > dateBefore && x.Date < dateAfter)
            .Select(x => x.UniqueId)
            .ToList();

            // MimeKit keeps MessageId without angle brackets, while the raw header value has them.
            // For example, an ID of abc@host becomes <abc@host> so it can be compared to the
            // header string exactly.
            string messageID = $"<{message.MessageId}>";
            items = MessageSummaryItems.UniqueId | MessageSummaryItems.Headers;
            // Headers are fetched only for the date-window candidates. If several share the
            // Message-ID, the first one returned is taken.
            IMessageSummary messageSummary = (await folderFrom.FetchAsync(ides, items, token).ConfigureAwait(false))!.FirstOrDefault(x => x.Headers[HeaderId.MessageId] == messageID)!;
            // This covers both an empty candidate list and candidates whose headers did not match.
            if (messageSummary == null)
            {
                throw new ArgumentNullException($"Message {messageID} was null");
            }

            // The move targets a single UID, so only the matched message leaves the source folder.
            _ = await folderFrom.MoveToAsync(messageSummary.UniqueId, folderTo, token).ConfigureAwait(false);
        }
    }
}
