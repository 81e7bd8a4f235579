/*
 * Builds an Outlook mail item and either sends it or saves it, as one workflow activity whose
 * settings are its public properties. Execute starts from a forward of a copy of ForwardMessage
 * when one is given, or else from a new mail item. It then applies the settings in a fixed order:
 * account, subject, body, To, CC, BCC, single attachment, attachment list, delivery-report flag. A
 * null or empty string setting leaves the item's current value as it is, so a forward keeps what
 * Outlook filled in. The copy made for forwarding is deleted after the save or send.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Activities.Office.Outlook.Helpers;
using Activities.Office.Outlook.Properties;
using VALVINOR.Core.Attributes;
using NetOffice.OutlookApi;
using VALVINOR.Enums;
using MailItem = NetOffice.OutlookApi.MailItem;

namespace Activities.Office.Outlook
{
    [LocalizableScreenName(nameof(Resources.SendMailMessage_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SendMailMessage_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SendMailMessage_Description), typeof(Resources))]
    [PathIndex(60, 40, 70)]
    public class SendMailMessage : DraftMessage
    {
        #region Properties

        [LocalizableScreenName(nameof(Resources.ReadMailMessage_Account_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadMailMessage_Account_Description), typeof(Resources))]
        public string Account { get; set; }

        [LocalizableScreenName(nameof(Resources.SendMailMessage_Subject_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_Subject_Description), typeof(Resources))]
        public string Subject { get; set; }

        [LocalizableScreenName(nameof(Resources.SendMailMessage_Body_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_Body_Description), typeof(Resources))]
        public string Body { get; set; }

        [LocalizableScreenName(nameof(Resources.SendMailMessage_To_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_To_Description), typeof(Resources))]
        public string To { get; set; }

        [LocalizableScreenName(nameof(Resources.SendMailMessage_CopyTo_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_CopyTo_Description), typeof(Resources))]
        public string CopyTo { get; set; }

        [LocalizableScreenName(nameof(Resources.SendMailMessage_HiddenCopyTo_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_HiddenCopyTo_Description), typeof(Resources))]
        public string HiddenCopyTo { get; set; }

        /// <summary>
        /// Defaults to true and matters only when ForwardMessage is set; when false, attachments
        /// are removed from the forwarded copy before forwarding, except those passing the property
        /// check in Execute.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SendMailMessage_SaveAttachmentsOldMessage_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_SaveAttachmentsOldMessage_Description), typeof(Resources))]
        public bool SaveAttachmentsOldMessage { get; set; } = true;

        [LocalizableScreenName(nameof(Resources.SendMailMessage_BodyIsHTML_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_BodyIsHTML_Description), typeof(Resources))]
        public bool BodyIsHTML { get; set; }

        [LocalizableScreenName(nameof(Resources.SendMailMessage_Attachment_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_Attachment_Description), typeof(Resources))]
        [IsFilePathChooser(FileType.Any, true)]
        public string Attachment { get; set; }

        /// <summary>
        /// Each path is added after Attachment, in enumeration order; a null list is skipped.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SendMailMessage_AttachmentsList_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_AttachmentsList_Description), typeof(Resources))]
        public IEnumerable<string> AttachmentsList { get; set; }

        /// <summary>
        /// Never changed directly: Execute copies it and changes and forwards only the copy.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SendMailMessage_ForwardMessage_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_ForwardMessage_Description), typeof(Resources))]
        public MailItem ForwardMessage { get; set; }

        [LocalizableScreenName(nameof(Resources.SendMailMessage_DeliveryReportRequested_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendMailMessage_DeliveryReportRequested_Description), typeof(Resources))]
        public bool DeliveryReportRequested { get; set; }

        #endregion

        public override void Execute(int? optionID)
        {
            Application outlookApp = DefaultOutlookMethods.GetOutlookApp();

            MailItem message = null;
            MailItem originalMessage = null;

            if (ForwardMessage != null)
            {
                // Working on a copy lets attachments be deleted without touching the caller's
                // message; the copy is removed at the end of Execute.
                originalMessage = ForwardMessage.Copy() as MailItem;

                if (!SaveAttachmentsOldMessage)
                {
                    // ToList takes a snapshot so that deleting attachments does not change the
                    // live collection while the loop walks it.
                    foreach (NetOffice.OutlookApi.Attachment attachment in originalMessage.Attachments.Cast<NetOffice.OutlookApi.Attachment>().ToList())
                    {
                        // Reads a MAPI property by its proptag through PropertyAccessor; an
                        // attachment is kept only when the value is the integer 4, and any other
                        // value or non-integer result deletes it.
                        object attachFlags = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003");
                        if (!(attachFlags is int flags && flags == 4))
                            attachment.Delete();
                    }
                }
                // Forwarding the copy means attachments removed above do not appear in the new
                // message.
                message = originalMessage.Forward();
            }
            else
            {
                message = outlookApp.CreateItem(NetOffice.OutlookApi.Enums.OlItemType.olMailItem) as MailItem;
            }


            if (!string.IsNullOrEmpty(Account))
            {
                // The account is looked up by the given name through the shared helper and set as
                // the sending account.
                message.SendUsingAccount = DefaultOutlookMethods.FindAccount(outlookApp, Account);
            }

            if (!string.IsNullOrEmpty(Subject))
            {
                message.Subject = Subject;
            }

            if (!string.IsNullOrEmpty(Body))
            {
                if (BodyIsHTML)
                {
                    // The new text is put in front of the existing body, so on a forward it sits
                    // above the quoted original.
                    message.HTMLBody = Body + message.HTMLBody;
                }
                else
                {
                    message.Body = Body + message.Body;
                }
            }

            if (!string.IsNullOrEmpty(To))
            {
                // Assigns the whole string, replacing any recipients already on the item.
                message.To = To;
            }

            if (!string.IsNullOrEmpty(CopyTo))
            {
                message.CC = CopyTo;
            }

            if (!string.IsNullOrEmpty(HiddenCopyTo))
            {
                message.BCC = HiddenCopyTo;
            }

            if (!string.IsNullOrEmpty(Attachment))
            {
                // The single attachment is added before any entries of AttachmentsList.
                MailItemHelper.AddAttachment(message, Attachment);
            }

            if (AttachmentsList != null)
            {
                foreach (string attachment in AttachmentsList)
                {
                    MailItemHelper.AddAttachment(message, attachment);
                }
            }


            // Set unconditionally, so false clears the request even on a forward.
            message.OriginatorDeliveryReportRequested = DeliveryReportRequested;

            if (CreateDraft)
            {
                message.Save();
            }
            else
            {
                message.Send();
            }

            // Null-conditional because originalMessage exists only on the forward path; it runs
            // only after Save or Send returns.
            originalMessage?.Delete();
        }
    }
}
