/*
 * Sends one email through SMTP using the activity's server, credential, recipient, body and
 * attachment settings. Execute builds an SmtpClient and a MailMessage, attaches files that must
 * exist on disk, and optionally sets the process-wide certificate validation callback before
 * sending. That callback lives on the static ServicePointManager, so a static lock keeps
 * overlapping ignore-certificate sends from replacing each other's callback. A finally block
 * restores the previous callback and releases the lock even when the send fails. Both the client
 * and the message are disposed by using blocks whether the send succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Activities.Email.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.BPMLEntities;

namespace Activities.Email
{
    /// <summary>
    /// Class SendMailMessage.
    /// </summary>
    /// <seealso cref="MailMessage" />
    [LocalizableScreenName("SendSMTPMailMessage_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("SendSMTPMailMessage_Representation", typeof(Resources))]
    [LocalizableDescription("SendSMTPMailMessage_Description", typeof(Resources))]
    [LocalizablePath("SendSMTPMailMessage_Path", typeof(Resources))]
    [Image(typeof(SendSMTPMailMessage), "Activities.Email.Icons.email_send.png")]
    [PathIndex(new int[] { 70, 50 })]
    public class SendSMTPMailMessage : Activity
    {
        #region Properties

        /// <summary>
        /// Gets or sets the body.
        /// </summary>
        /// <value>
        /// The body.
        /// </value>
        [LocalizableScreenName("SendSMTPMailMessage_Body", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_Body_Description", typeof(Resources))]
        public string Body { get; set; }

        /// <summary>
        /// Gets or sets the subject.
        /// </summary>
        /// <value>
        /// The subject.
        /// </value>
        [LocalizableScreenName("SendSMTPMailMessage_Subject", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_Subject_Description", typeof(Resources))]
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is body HTML.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is body HTML; otherwise, <c>false</c>.
        /// </value>
        [LocalizableScreenName("SendSMTPMailMessage_IsBodyHtml", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_IsBodyHtml_Description", typeof(Resources))]
        public bool IsBodyHtml { get; set; }

        /// <summary>
        /// SMTP server port.
        /// </summary>
        [LocalizableScreenName("Emails_Port", typeof(Resources))]
        [LocalizableDescription("Emails_Port_Description", typeof(Resources))]
        [IsRequired(true)]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether option server supports SSL.
        /// </summary>
        [LocalizableScreenName("Emails_Ssl", typeof(Resources))]
        [LocalizableDescription("Emails_Ssl_Description", typeof(Resources))]
        public bool Ssl { get; set; } = true;

        /// <summary>
        /// SMTP server.
        /// </summary>
        [LocalizableScreenName("Emails_Server", typeof(Resources))]
        [LocalizableDescription("Emails_Server_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Server { get; set; }

        /// <summary>
        /// Email for authentification.
        /// </summary>
        [LocalizableScreenName("Emails_Email", typeof(Resources))]
        [LocalizableDescription("Emails_Email_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Email { get; set; }

        /// <summary>
        /// Password for authentification.
        /// </summary>
        [LocalizableScreenName("Emails_Password", typeof(Resources))]
        [LocalizableDescription("Emails_Password_Description", typeof(Resources))]
        public string? Password { get; set; }

        /// <summary>
        /// Password for authentification.
        /// </summary>
        [LocalizableScreenName("Emails_SecurePassword", typeof(Resources))]
        [LocalizableDescription("Emails_SecurePassword_Description", typeof(Resources))]
        public SecureString? SecurePassword { get; set; }
      
        /// <summary>
        /// Bcc email address.
        /// </summary>
        [LocalizableScreenName("SendSMTPMailMessage_Bcc", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_Bcc_Description", typeof(Resources))]
        public string? Bcc { get; set; }

        /// <summary>
        /// Сс email address.
        /// </summary>
        [LocalizableScreenName("SendSMTPMailMessage_Сс", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_Сс_Description", typeof(Resources))]
        public string? Cc { get; set; }

        /// <summary>
        /// To email address.
        /// </summary>
        [LocalizableScreenName("SendSMTPMailMessage_To", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_To_Description", typeof(Resources))]
        [IsRequired(true)]
        public string To { get; set; }

        /// <summary>
        /// Email attachments. Must contain path or paths to file or files.
        /// </summary>
        [LocalizableScreenName("SendSMTPMailMessage_Attachments", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_Attachments_Description", typeof(Resources))]
        public List<string>? Attachments { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [delivery report requested].
        /// </summary>
        [LocalizableScreenName("SendSMTPMailMessage_DeliveryReportRequested_ScreenName", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_DeliveryReportRequested_Description", typeof(Resources))]
        public bool DeliveryReportRequested { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to ignore server TSL/SSL certificate check or not.
        /// </summary>
        [LocalizableScreenName("SendSMTPMailMessage_IgnoreCertCheck_Name", typeof(Resources))]
        [LocalizableDescription("SendSMTPMailMessage_IgnoreCertCheck_Description", typeof(Resources))]
        public bool IgnoreCertCheck { get; set; } = false;
        #endregion
        
        /// <summary>
        /// Gets or sets the time to wait before the connection times out
        /// </summary>
        [LocalizableScreenName("Emails_TimeoutMS", typeof(Resources))]
        [LocalizableDescription("Emails_TimeoutMS_Description", typeof(Resources))]
        public int TimeoutMS { get; set; } = 30000;

        // The lock is static, so it is shared by every instance of this activity in the process.
        // It is held only by sends that set IgnoreCertCheck.
        private static readonly object certCheckLock = new object();

        /// <summary>
        /// Method execution logic.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // The first read of the global callback is reused only as the restore value. When
            // certificate checks are ignored, it is read again after the lock is taken, so the
            // restore uses the value current at that moment.
            RemoteCertificateValidationCallback certCheckCallbackBkp = ServicePointManager.ServerCertificateValidationCallback; // this callback is static
            using (SmtpClient smtpClient = new SmtpClient()
            {
                Port = Port,
                Host = Server,
                EnableSsl = Ssl,
                Timeout = TimeoutMS,
            })
            {
                // Default credentials are used only when both the plain and the secure password
                // are empty. For example, a null Password with a zero-length SecurePassword takes
                // this branch.
                if (String.IsNullOrEmpty(Password) && (SecurePassword == null || SecurePassword.Length == 0))
                {
                    smtpClient.UseDefaultCredentials = true;
                }
                else
                {
                    // A non-empty plain Password wins over SecurePassword. The email address
                    // serves as the user name in either case.
                    string passwordString = String.IsNullOrEmpty(Password) ? SecureStringToString(SecurePassword) : Password;
                    smtpClient.Credentials = new System.Net.NetworkCredential(Email, passwordString);
                }

                // The sender is always the authenticating account's address.
                using (MailMessage mail = new MailMessage { From = new MailAddress(Email) })
                {
                    // MailAddressCollection.Add accepts a comma-separated list, so To may hold
                    // several recipients. Bcc and Cc below work the same way.
                    mail.To.Add(To);

                    if (Subject != null)
                    {
                        mail.Subject = Subject;
                    }

                    // Subject and Body are copied only when they are not null, so MailMessage
                    // keeps its own defaults otherwise.
                    if (Body != null)
                    {
                        mail.Body = Body;
                    }

                    mail.IsBodyHtml = IsBodyHtml;

                    // Empty Bcc or Cc values are skipped rather than passed to Add, which rejects
                    // empty strings.
                    if (!String.IsNullOrEmpty(Bcc))
                    {
                        mail.Bcc.Add(Bcc);
                    }

                    if (!String.IsNullOrEmpty(Cc))
                    {
                        mail.CC.Add(Cc);
                    }

                    if (Attachments != null && Attachments.Count > 0)
                    {
                        for (int i = 0; i < Attachments.Count; i++)
                        {
                            // Blank or whitespace-only entries are skipped. For a non-blank entry,
                            // the untrimmed path is what gets checked and attached.
                            if (!String.IsNullOrEmpty(Attachments[i].Trim()))
                            {
                                string fileName = Attachments[i];
                                if (File.Exists(fileName))
                                {
                                    // The content ID is the escaped file name. For example,
                                    // C:\docs\my report.pdf gets my%20report.pdf, which HTML
                                    // bodies can refer to as cid:my%20report.pdf.
                                    mail.Attachments.Add(new Attachment(fileName) { ContentId = Uri.EscapeUriString(System.IO.Path.GetFileName(fileName)) });
                                }
                                else
                                {
                                    // A missing file stops the send before anything goes out, and
                                    // the using blocks dispose the partly built message and
                                    // client. The message contains the offending path.
                                    throw new ArgumentException(string.Format(Activities.Email.Properties.Resources.SendSMTPMailMessage_Attachments_ArgumentException, Attachments[i]),
                                     Resources.SendSMTPMailMessage_Attachments);
                                }
                            }
                        }
                    }

                    // The flag records whether the lock was acquired, so the finally block
                    // restores and releases only in that case.
                    bool certCheckLockTaken = false;
                    if (IgnoreCertCheck)
                    {
                        // Waits for any other ignore-certificate send in the process to finish and
                        // restore the callback before this one takes over.
                        Monitor.Enter(certCheckLock, ref certCheckLockTaken);
                        certCheckCallbackBkp = ServicePointManager.ServerCertificateValidationCallback;
                        int ownerThreadId = Environment.CurrentManagedThreadId;
                        // The replacement accepts every certificate only for validations made on
                        // the thread that installed it. Validations on any other thread fall
                        // through to the callback that was in place before.
                        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                        {
                            if (Environment.CurrentManagedThreadId == ownerThreadId)
                            {
                                return true;
                            }
                            // With no earlier callback, another thread's certificate is accepted
                            // only when it has no SSL policy errors.
                            return certCheckCallbackBkp != null ? certCheckCallbackBkp(sender, certificate, chain, sslPolicyErrors) : sslPolicyErrors == SslPolicyErrors.None;
                        };
                    }
                    if (DeliveryReportRequested)
                    {
                        // Asks for a delivery notification only on successful delivery.
                        mail.DeliveryNotificationOptions = DeliveryNotificationOptions.OnSuccess;
                    }

                    // The try/finally makes sure the global callback is restored even when Send
                    // throws.
                    try
                    {
                        smtpClient.Send(mail);
                    }
                    finally
                    {
                        if (certCheckLockTaken)
                        {
                            // The previous callback is restored before the lock is released, so
                            // the next waiting send sees and backs up the original rather than
                            // this send's replacement.
                            ServicePointManager.ServerCertificateValidationCallback = certCheckCallbackBkp;
                            Monitor.Exit(certCheckLock);
                        }
                    }
                }
            }
        }
    }
}
