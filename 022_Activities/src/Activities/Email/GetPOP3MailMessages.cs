using VALVINOR.Core.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Diagnostics;
using System.Net.Security;

using Activities.Email.Properties;


namespace Activities.Email
{
    /// <summary>
    /// Activity class (Obtaining Email messages from POP3 server method)
    /// </summary>
    [LocalizableScreenName("GetPOP3MailMessages_ScreenName", typeof(Resources))]
    [LocalizableDescription("GetPOP3MailMessages_Description", typeof(Resources))]
    [LocalizableRepresentation("GetPOP3MailMessages_Representation", typeof(Resources))]
    [LocalizablePath("GetPOP3MailMessages_Path", typeof(Resources))]
    [Image(typeof(GetPOP3MailMessages), "Activities.Email.Icons.email_get.png")]
    [PathIndex(new int[] { 70, 20 })]
    public class GetPOP3MailMessages : VALVINOR.Core.Activity
    {

        #region activity_Attributes
        /// <summary>
        /// Gets or sets the Server port
        /// </summary>
        [LocalizableScreenName("Emails_Port", typeof(Resources))]
        [LocalizableDescription("Emails_Port_Description", typeof(Resources))]
        [IsRequired]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the server use SSL
        /// </summary>
        [LocalizableScreenName("Emails_Ssl", typeof(Resources))]
        [LocalizableDescription("Emails_Ssl_Description", typeof(Resources))]
        public bool Ssl { get; set; } = true;

        /// <summary>
        /// Gets or sets a Timeout in milliseconds
        /// </summary>
        [LocalizableScreenName("Emails_TimeoutMS", typeof(Resources))]
        [LocalizableDescription("GetPOP3MailMessages_TimeoutMS_Description", typeof(Resources))]
        public int TimeoutMS { get; set; } = 30000;

        /// <summary>
        /// Gets or sets the Server address
        /// </summary>
        [LocalizableScreenName("Emails_Server", typeof(Resources))]
        [LocalizableDescription("Emails_Server_Description", typeof(Resources))]
        [IsRequired]
        public string Server { get; set; }

        /// <summary>
        /// Gets or sets the email address
        /// </summary>
        [LocalizableScreenName("Emails_Email", typeof(Resources))]
        [LocalizableDescription("Emails_Email_Description", typeof(Resources))]
        [IsRequired]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the email password
        /// </summary>
        [LocalizableScreenName("Emails_Password", typeof(Resources))]
        [LocalizableDescription("Emails_Password_Description", typeof(Resources))]
        public string Password { get; set; }
        /// <summary>
        /// Gets or sets secure password
        /// </summary>
        [LocalizableScreenName("Emails_SecurePassword", typeof(Resources))]
        [LocalizableDescription("Emails_SecurePassword_Description", typeof(Resources))]
        public System.Security.SecureString SecurePassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether email messages will be deleted
        /// </summary>
        [LocalizableScreenName("GetPOP3MailMessages_Delete", typeof(Resources))]
        [LocalizableDescription("GetPOP3MailMessages_Delete_Description", typeof(Resources))]
        public bool Delete { get; set; }

        /// <summary>
        /// Gets or sets the top of how many messages you want to download
        /// </summary>
        [LocalizableScreenName("GetPOP3MailMessages_Top", typeof(Resources))]
        [LocalizableDescription("GetPOP3MailMessages_Top_Description", typeof(Resources))]
        public int Top { get; set; } = 10;

        /// <summary>
        /// Gets a list of email MailMessages
        /// </summary>
        [LocalizableScreenName("GetPOP3MailMessages_Result", typeof(Resources))]
        [LocalizableDescription("GetPOP3MailMessages_Result_Description", typeof(Resources))]
        [IsOut]
        public List<System.Net.Mail.MailMessage> Result { get; set; }
        #endregion activity_Attributes


        #region Help_Methods
        /// <summary>
        /// Executes main logic of the activity
        /// </summary>
        public override void Execute(int? optionID)
        {
            using (OpenPop.Pop3.Pop3Client pop3client = new OpenPop.Pop3.Pop3Client())
            {
                // TimeoutMS is in milliseconds, unlike the IMAP timeout, which is in seconds.
                pop3client.Connect(Server, Port, Ssl, TimeoutMS, 1, null);
                // A plain Password takes priority. SecurePassword is used only when Password is
                // null or empty.
                var password = string.IsNullOrEmpty(Password) ? SecureStringToString(SecurePassword) : Password;
                pop3client.Authenticate(Email, password, OpenPop.Pop3.AuthenticationMethod.Auto);

                var messageCount = pop3client.GetMessageCount();
                // Top is used only as a starting capacity. The list can end up holding fewer
                // messages.
                Result = new List<System.Net.Mail.MailMessage>(Top);
                // POP3 numbers messages from 1 to the message count, and the loop starts at the
                // newest. For example, with 25 messages and Top 10, it reads numbers 25 down to
                // 16. With 4 messages, it reads 4 down to 1 and stops at 1.
                for (int i = messageCount; i > messageCount - Top && i > 0; i--)
                {
                    Result.Add(pop3client.GetMessage(i).ToMailMessage());

                    // A POP3 deletion only marks the message. The server removes it when the
                    // session ends properly, and until then the numbers of the other messages stay
                    // the same.
                    if (Delete)
                        pop3client.DeleteMessage(i);
                }
            }
        }
        #endregion Help_Methods
    }
}
