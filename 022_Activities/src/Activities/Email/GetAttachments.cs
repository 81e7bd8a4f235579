/*
 * Saves every attachment of one email into Folder and reports the written file paths and their
 * number through the output properties. The option ID picks the source: 0 reads a MimeKit
 * MimeMessage, and any other value, null included, reads a System.Net.Mail MailMessage. Each
 * branch cleans the attachment name with RenameFileName and joins it to Folder. When that file
 * already exists, a GUID prefix is added to the name. Paths and Count grow together, one step per
 * attachment.
 */
using Activities.Email.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Text;

namespace Activities.Email
{
    /// <summary>
    /// Activity class (Obtaining Email attachments)
    /// </summary>
    [LocalizableScreenName("GetAttachments_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("GetAttachments_Representation", typeof(Resources))]
    [LocalizableDescription("GetAttachments_Description", typeof(Resources))]
    [LocalizablePath("GetAttachments_Path", typeof(Resources))]
    [Image(typeof(GetAttachments), "Activities.Email.Icons.email_get.png")]
    [LocalizableOptionList(typeof(Resources), new string[] { "GetAttachments_Option0", "GetAttachments_Option1" })]
    [LocalizableOptionsDescriptions(typeof(Resources), new string[] { "GetAttachments_Option0_Description", "GetAttachments_Option1_Description" })]
    [PathIndex(new int[] { 70, 30 })]
    public class GetAttachments : VALVINOR.Core.Activity
    {

        #region activity_Attributes

        /// <summary>
        /// Gets or sets the MimeMessage Object containing email data
        /// </summary>
        [LocalizableScreenName("GetAttachments_MimeMessage_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetAttachments_MimeMessage_Description", typeof(Resources))]
        [VALVINOR.Core.Attributes.Options(new int[] { 0 })]
        [IsRequired]
        public MimeMessage MimeMessage { get; set; }

        /// <summary>
        /// Gets or sets the MailMessage Object containing email data
        /// </summary>
        [LocalizableScreenName("GetAttachments_MailMessage_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetAttachments_MailMessage_Description", typeof(Resources))]
        [VALVINOR.Core.Attributes.Options(new int[] { 1 })]
        [IsRequired]
        public MailMessage MailMessage { get; set; }

        /// <summary>
        /// Gets or sets the folder where the attachments will be saved
        /// </summary>
        [LocalizableScreenName("GetAttachments_Folder_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetAttachments_Folder_Description", typeof(Resources))]
        [IsFilePathChooser(VALVINOR.Enums.FileType.Folder, true)]
        [IsRequired]
        public string Folder { get; set; }

        /// <summary>
        /// Gets the number of attachments
        /// </summary>
        [LocalizableScreenName("GetAttachments_Count_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetAttachments_Count_Description", typeof(Resources))]
        [IsOut]
        public int Count { get; set; }

        /// <summary>
        /// Gets the paths of the attachments
        /// </summary>
        [LocalizableScreenName("GetAttachments_Paths_ScreenName", typeof(Resources))]
        [LocalizableDescription("GetAttachments_Paths_Description", typeof(Resources))]
        [IsOut]
        public List<string> Paths { get; set; }

        #endregion activity_Attributes

        /// <summary>
        /// Executes main logic of the activity
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Paths and Count are reset on each run, so results from an earlier execution do not
            // carry over. CreateDirectory does nothing when Folder already exists.
            Paths = new List<string>();
            Directory.CreateDirectory(Folder);
            Count = 0;

            if (optionID == 0)
            {
                foreach (var item in MimeMessage.Attachments)
                {
                    // An attached email is a MessagePart with no decoded file content of its own,
                    // so the whole message is serialised below rather than decoded.
                    if (item is MessagePart)
                    {
                        var filename = item.ContentDisposition?.FileName;
                        var rfc822 = (MessagePart)item;

                        // Attached messages often carry no Content-Disposition file name, so a
                        // GUID plus ".eml" gives them one.
                        if (string.IsNullOrEmpty(filename))
                            filename = Guid.NewGuid().ToString() + ".eml";

                        filename = RenameFileName(filename);
                        var path = System.IO.Path.Combine(Folder, filename);
                        // The collision check runs once and the prefix is joined without a
                        // separator. For example, "report.pdf" becomes "<guid>report.pdf".
                        if (File.Exists(path))
                        {
                            var name = Guid.NewGuid().ToString();
                            path = System.IO.Path.Combine(Folder, name + filename);
                        }
                        using (var stream = File.Create(path))
                            rfc822.Message.WriteTo(stream);

                        Paths.Add(path);
                    }
                    else
                    {
                        // Every other attachment is cast to MimePart. Its FileName can be null,
                        // and RenameFileName turns a null name into a bare GUID with no extension.
                        var part = (MimePart)item;
                        var filename = part.FileName;
                        filename = RenameFileName(filename);

                        var path = System.IO.Path.Combine(Folder, filename);
                        if (File.Exists(path))
                        {
                            var name = Guid.NewGuid().ToString();
                            path = System.IO.Path.Combine(Folder, name + filename);
                        }
                        // DecodeTo removes the transfer encoding (for example base64), so the file
                        // holds the attachment's bytes rather than the encoded text.
                        using (var stream = File.Create(path))
                            part.Content.DecodeTo(stream);

                        Paths.Add(path);
                    }


                    // Count rises once per attachment in either sub-branch, so after the loop it
                    // equals Paths.Count.
                    Count++;
                }
                // Returning here keeps the MailMessage loop below from also running for option 0.
                return;
            }
            
            foreach (Attachment attach in MailMessage.Attachments)
            {
                // The buffer is sized from the content stream's Length and filled from the
                // stream's current position.
                var buffer = new byte[attach.ContentStream.Length];
                attach.ContentStream.Read(buffer, 0, (int)attach.ContentStream.Length);
                var name = RenameFileName(attach.Name);
                var path = System.IO.Path.Combine(Folder, name);
                if (File.Exists(path))
                {
                    var nameGuid = Guid.NewGuid().ToString();
                    path = System.IO.Path.Combine(Folder, nameGuid + name);
                }
                // FileShare.None holds the target exclusively while the bytes are written. Close
                // flushes the writer and releases the file before the next attachment.
                var output = new BinaryWriter(
                    new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)
                    );
                output.Write(buffer);

                output.Close();

                Count++;
                
                Paths.Add(path);
            }
        }

        /// <summary>
        /// Renames the file name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private String RenameFileName(String fileName)
        {
            // Invalid characters are deleted, not replaced. For example, "a:b?.txt" becomes
            // "ab.txt" on Windows. A name with nothing usable left gets a random GUID name, as
            // attached messages do.
            StringBuilder sb = new StringBuilder(fileName);
            // GetInvalidFileNameChars returns a platform-specific set, so the same attachment name
            // can produce different file names on different operating systems.
            foreach (var item in System.IO.Path.GetInvalidFileNameChars())
            {
                sb.Replace(item.ToString(), null);
            }
            return sb.Length > 0 ? sb.ToString() : Guid.NewGuid().ToString();
        }
    }
}
