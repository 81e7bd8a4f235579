namespace Activities.Email.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.Email.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        internal static string Emails_Email {
            get {
                return ResourceManager.GetString("Emails_Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The email token.
        /// </summary>
        internal static string Emails_Email_Description {
            get {
                return ResourceManager.GetString("Emails_Email_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        internal static string Emails_Password {
            get {
                return ResourceManager.GetString("Emails_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password of the user&apos;s mailbox.
        /// </summary>
        internal static string Emails_Password_Description {
            get {
                return ResourceManager.GetString("Emails_Password_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        internal static string Emails_Port {
            get {
                return ResourceManager.GetString("Emails_Port", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The IMAP service port number. .
        /// </summary>
        internal static string Emails_Port_Description {
            get {
                return ResourceManager.GetString("Emails_Port_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SecurePassword.
        /// </summary>
        internal static string Emails_SecurePassword {
            get {
                return ResourceManager.GetString("Emails_SecurePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password of the user&apos;s mailbox in secure string form.
        /// </summary>
        internal static string Emails_SecurePassword_Description {
            get {
                return ResourceManager.GetString("Emails_SecurePassword_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        internal static string Emails_Server {
            get {
                return ResourceManager.GetString("Emails_Server", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The IMAP service URI.
        /// </summary>
        internal static string Emails_Server_Description {
            get {
                return ResourceManager.GetString("Emails_Server_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ssl.
        /// </summary>
        internal static string Emails_Ssl {
            get {
                return ResourceManager.GetString("Emails_Ssl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Secure Socket Layer (SSL) or Transport Layer Security (TLS) encryption mechanism to use on a newly established connection..
        /// </summary>
        internal static string Emails_Ssl_Description {
            get {
                return ResourceManager.GetString("Emails_Ssl_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TimeoutMS.
        /// </summary>
        internal static string Emails_TimeoutMS {
            get {
                return ResourceManager.GetString("Emails_TimeoutMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The time-out in milliseconds..
        /// </summary>
        internal static string Emails_TimeoutMS_Description {
            get {
                return ResourceManager.GetString("Emails_TimeoutMS_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File paths attachments.
        /// </summary>
        internal static string GetAttachments_Count_Description {
            get {
                return ResourceManager.GetString("GetAttachments_Count_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Attachments count.
        /// </summary>
        internal static string GetAttachments_Count_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachments_Count_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieves email attachments.
        /// </summary>
        internal static string GetAttachments_Description {
            get {
                return ResourceManager.GetString("GetAttachments_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the folder to save attachments.
        /// </summary>
        internal static string GetAttachments_Folder_Description {
            get {
                return ResourceManager.GetString("GetAttachments_Folder_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder.
        /// </summary>
        internal static string GetAttachments_Folder_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachments_Folder_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System.Net.Mail.MailMessage object.
        /// </summary>
        internal static string GetAttachments_MailMessage_Description {
            get {
                return ResourceManager.GetString("GetAttachments_MailMessage_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MailMessage.
        /// </summary>
        internal static string GetAttachments_MailMessage_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachments_MailMessage_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MimeKit.MimeMessage object.
        /// </summary>
        internal static string GetAttachments_MimeMessage_Description {
            get {
                return ResourceManager.GetString("GetAttachments_MimeMessage_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MimeMessage.
        /// </summary>
        internal static string GetAttachments_MimeMessage_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachments_MimeMessage_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to files .
        /// </summary>
        internal static string GetAttachments_Option0 {
            get {
                return ResourceManager.GetString("GetAttachments_Option0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saves the attachments to physical files..
        /// </summary>
        internal static string GetAttachments_Option0_Description {
            get {
                return ResourceManager.GetString("GetAttachments_Option0_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only count.
        /// </summary>
        internal static string GetAttachments_Option1 {
            get {
                return ResourceManager.GetString("GetAttachments_Option1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Will return the amount of attachments in email..
        /// </summary>
        internal static string GetAttachments_Option1_Description {
            get {
                return ResourceManager.GetString("GetAttachments_Option1_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path of an email file (*.eml) or an email object.
        /// </summary>
        internal static string GetAttachments_Path {
            get {
                return ResourceManager.GetString("GetAttachments_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List of saved attachments.
        /// </summary>
        internal static string GetAttachments_Paths_Description {
            get {
                return ResourceManager.GetString("GetAttachments_Paths_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paths.
        /// </summary>
        internal static string GetAttachments_Paths_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachments_Paths_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source of email.
        /// </summary>
        internal static string GetAttachments_Representation {
            get {
                return ResourceManager.GetString("GetAttachments_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email Attachments.
        /// </summary>
        internal static string GetAttachments_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachments_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ClientID.
        /// </summary>
        internal static string GetIMapMailMessages_ClientID_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_ClientID_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The client ID of an application registered in Azure Active Directory to get permissions to read mailboxes.
        /// </summary>
        internal static string GetIMapMailMessages_ClientID_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_ClientID_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieves email messages via an IMAP4 connection..
        /// </summary>
        internal static string GetIMapMailMessages_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email (used for OAuth2 and submitting to the page).
        /// </summary>
        internal static string GetIMapMailMessages_Email_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Email_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        internal static string GetIMapMailMessages_Email_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Email_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A problem occurred while marking the email as read or unread.
        /// </summary>
        internal static string GetIMapMailMessages_Error_asReadOrUnRead {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Error_asReadOrUnRead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the folder to get emails from.
        /// </summary>
        internal static string GetIMapMailMessages_FolderName_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_FolderName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folder.
        /// </summary>
        internal static string GetIMapMailMessages_FolderName_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_FolderName_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indicates whether emails should be marked read after downloading.
        /// </summary>
        internal static string GetIMapMailMessages_MarkAsRead_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_MarkAsRead_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MarkAsRead.
        /// </summary>
        internal static string GetIMapMailMessages_MarkAsRead_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_MarkAsRead_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indicates whether emails should be marked unread after downloading.
        /// </summary>
        internal static string GetIMapMailMessages_MarkAsUnRead_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_MarkAsUnRead_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MarkAsUnRead.
        /// </summary>
        internal static string GetIMapMailMessages_MarkAsUnRead_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_MarkAsUnRead_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum number of emails.
        /// </summary>
        internal static string GetIMapMailMessages_MaxItems_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_MaxItems_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MaxItems.
        /// </summary>
        internal static string GetIMapMailMessages_MaxItems_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_MaxItems_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List of email messages retrieved from the server via the IMAP protocol.
        /// </summary>
        internal static string GetIMapMailMessages_Messages_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Messages_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages.
        /// </summary>
        internal static string GetIMapMailMessages_Messages_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Messages_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fetch only unread messages.
        /// </summary>
        internal static string GetIMapMailMessages_OnlyUnReadMessages_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_OnlyUnReadMessages_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OnlyUnReadMessages.
        /// </summary>
        internal static string GetIMapMailMessages_OnlyUnReadMessages_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_OnlyUnReadMessages_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login and password.
        /// </summary>
        internal static string GetIMapMailMessages_Option0 {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Option0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use standard authentication with login and password.
        /// </summary>
        internal static string GetIMapMailMessages_Option0_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Option0_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OAuth 2.0.
        /// </summary>
        internal static string GetIMapMailMessages_Option1 {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Option1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use OAuth 2.0 for authentication (required for Microsoft and Gmail email accounts).
        /// </summary>
        internal static string GetIMapMailMessages_Option1_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Option1_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password of the email account.
        /// </summary>
        internal static string GetIMapMailMessages_Password_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Password_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        internal static string GetIMapMailMessages_Password_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Password_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File path or MimeMessage.&lt;br&gt;Х MimeMessage object or &quot;*.eml&quot; file.
        /// </summary>
        internal static string GetIMapMailMessages_Path {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The port number of an IMAP service, the default is 143.
        /// </summary>
        internal static string GetIMapMailMessages_Port_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Port_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        internal static string GetIMapMailMessages_Port_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Port_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source of emails:&lt;br&gt;Х MimeMessage.
        /// </summary>
        internal static string GetIMapMailMessages_Representation {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IMAP messages.
        /// </summary>
        internal static string GetIMapMailMessages_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password of the email account, SecureString alternative to the &quot;Password&quot; argument.
        /// </summary>
        internal static string GetIMapMailMessages_SecurePassword_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_SecurePassword_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SecurePassword.
        /// </summary>
        internal static string GetIMapMailMessages_SecurePassword_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_SecurePassword_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The IMAP server URL.
        /// </summary>
        internal static string GetIMapMailMessages_Server_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Server_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        internal static string GetIMapMailMessages_Server_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Server_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter mail messages by SentDate, in GE condition.
        /// </summary>
        internal static string GetIMapMailMessages_SinceDate_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_SinceDate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SinceDate.
        /// </summary>
        internal static string GetIMapMailMessages_SinceDate_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_SinceDate_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indicates whether to use Secure Socket Layer (SSL) with IMAP connection.
        /// </summary>
        internal static string GetIMapMailMessages_Ssl_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Ssl_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ssl.
        /// </summary>
        internal static string GetIMapMailMessages_Ssl_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_Ssl_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The tenant ID of an application registered in Azure Active Directory to get permissions to read mailboxes.
        /// </summary>
        internal static string GetIMapMailMessages_TenantID_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_TenantID_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TenantID.
        /// </summary>
        internal static string GetIMapMailMessages_TenantID_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_TenantID_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter mail messages by SentDate, in LE condition.
        /// </summary>
        internal static string GetIMapMailMessages_ToDate_Description {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_ToDate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ToDate.
        /// </summary>
        internal static string GetIMapMailMessages_ToDate_ScreenName {
            get {
                return ResourceManager.GetString("GetIMapMailMessages_ToDate_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete on server .
        /// </summary>
        internal static string GetPOP3MailMessages_Delete {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If set, will delete the email on the server after fetching..
        /// </summary>
        internal static string GetPOP3MailMessages_Delete_Description {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Delete_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieves email messages via a POP3 connection.
        /// </summary>
        internal static string GetPOP3MailMessages_Description {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        internal static string GetPOP3MailMessages_Path {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Representation.
        /// </summary>
        internal static string GetPOP3MailMessages_Representation {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages.
        /// </summary>
        internal static string GetPOP3MailMessages_Result {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Result", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List of email messages retrieved from the server via the POP3 protocol.
        /// </summary>
        internal static string GetPOP3MailMessages_Result_Description {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Result_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POP3 Messages.
        /// </summary>
        internal static string GetPOP3MailMessages_ScreenName {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The time-out in milliseconds..
        /// </summary>
        internal static string GetPOP3MailMessages_TimeoutMS_Description {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_TimeoutMS_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top.
        /// </summary>
        internal static string GetPOP3MailMessages_Top {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If you need to receive only some number of messages, use this argument. Works on POP3 only..
        /// </summary>
        internal static string GetPOP3MailMessages_Top_Description {
            get {
                return ResourceManager.GetString("GetPOP3MailMessages_Top_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authenticating via login and password.
        /// </summary>
        internal static string IMapMailMessages_Stage_AuthenticatingLoginPassword {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_AuthenticatingLoginPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Authenticating via OAuth2.
        /// </summary>
        internal static string IMapMailMessages_Stage_AuthenticatingOAuth2 {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_AuthenticatingOAuth2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Closing folder.
        /// </summary>
        internal static string IMapMailMessages_Stage_ClosingFolder {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_ClosingFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connecting to server.
        /// </summary>
        internal static string IMapMailMessages_Stage_ConnectingToServer {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_ConnectingToServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downloading messages.
        /// </summary>
        internal static string IMapMailMessages_Stage_DownloadingMessages {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_DownloadingMessages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initializing client.
        /// </summary>
        internal static string IMapMailMessages_Stage_InitializingClient {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_InitializingClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moving messages to the destination folder.
        /// </summary>
        internal static string IMapMailMessages_Stage_MovingMessages {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_MovingMessages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opening folder.
        /// </summary>
        internal static string IMapMailMessages_Stage_OpeningFolder {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_OpeningFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Receiving message summaries.
        /// </summary>
        internal static string IMapMailMessages_Stage_ReceivingMessageSummaries {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_ReceivingMessageSummaries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieving destination folder.
        /// </summary>
        internal static string IMapMailMessages_Stage_RetrievingDestinationFolder {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_RetrievingDestinationFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieving source folder.
        /// </summary>
        internal static string IMapMailMessages_Stage_RetrievingSourceFolder {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_RetrievingSourceFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating message flags.
        /// </summary>
        internal static string IMapMailMessages_Stage_UpdatingMessageFlags {
            get {
                return ResourceManager.GetString("IMapMailMessages_Stage_UpdatingMessageFlags", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TimeOut.
        /// </summary>
        internal static string IMapMailMessages_TimeOut_Description {
            get {
                return ResourceManager.GetString("IMapMailMessages_TimeOut_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email body or subject did not exceed the limit.
        /// </summary>
        internal static string IMapMailMessages_TimeOut_ScreenName {
            get {
                return ResourceManager.GetString("IMapMailMessages_TimeOut_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeout Exception.
        /// </summary>
        internal static string IMapMailMessages_TimeoutExceptionMessage {
            get {
                return ResourceManager.GetString("IMapMailMessages_TimeoutExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeout Exception.
        /// </summary>
        internal static string IMapMailMessages_TimeoutLogMessage {
            get {
                return ResourceManager.GetString("IMapMailMessages_TimeoutLogMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moves the specified email message to the specified folder.
        /// </summary>
        internal static string MoveIMapMailMessages_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email (used for OAuth2 and submitting to the page).
        /// </summary>
        internal static string MoveIMapMailMessages_Email_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Email_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        internal static string MoveIMapMailMessages_Email_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Email_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the source folder from which to move the emails.
        /// </summary>
        internal static string MoveIMapMailMessages_FromFolderName_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_FromFolderName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source folder.
        /// </summary>
        internal static string MoveIMapMailMessages_FromFolderName_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_FromFolderName_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List of MessagesSummaries of the mail messages to be moved.
        /// </summary>
        internal static string MoveIMapMailMessages_ListOfMessagesSummary_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_ListOfMessagesSummary_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List of MessagesSummaries.
        /// </summary>
        internal static string MoveIMapMailMessages_ListOfMessagesSummary_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_ListOfMessagesSummary_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MessagesSummary of the mail message to be moved.
        /// </summary>
        internal static string MoveIMapMailMessages_MessagesSummary_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_MessagesSummary_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MessagesSummary.
        /// </summary>
        internal static string MoveIMapMailMessages_MessagesSummary_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_MessagesSummary_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Login and password.
        /// </summary>
        internal static string MoveIMapMailMessages_Option0 {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Option0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OAuth 2.0.
        /// </summary>
        internal static string MoveIMapMailMessages_Option1 {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Option1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use standard authentication with login and password.
        /// </summary>
        internal static string MoveIMapMailMessages_Option2 {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Option2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use OAuth 2.0 for authentication (required for Microsoft and Gmail email accounts).
        /// </summary>
        internal static string MoveIMapMailMessages_Option3 {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Option3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password of the email account.
        /// </summary>
        internal static string MoveIMapMailMessages_Password_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Password_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password.
        /// </summary>
        internal static string MoveIMapMailMessages_Password_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Password_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        internal static string MoveIMapMailMessages_Path {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The port number of an IMAP service, the default is 143.
        /// </summary>
        internal static string MoveIMapMailMessages_Port_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Port_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        internal static string MoveIMapMailMessages_Port_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Port_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Representation.
        /// </summary>
        internal static string MoveIMapMailMessages_Representation {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IMAP Move Messages.
        /// </summary>
        internal static string MoveIMapMailMessages_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password of the email account, SecureString alternative to the &quot;Password &quot; argument.
        /// </summary>
        internal static string MoveIMapMailMessages_SecurePassword_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_SecurePassword_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SecurePassword.
        /// </summary>
        internal static string MoveIMapMailMessages_SecurePassword_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_SecurePassword_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The IMAP server URL.
        /// </summary>
        internal static string MoveIMapMailMessages_Server_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Server_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server.
        /// </summary>
        internal static string MoveIMapMailMessages_Server_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Server_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Indicates whether to use Secure Socket Layer (SSL) with IMAP connection.
        /// </summary>
        internal static string MoveIMapMailMessages_Ssl_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Ssl_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ssl.
        /// </summary>
        internal static string MoveIMapMailMessages_Ssl_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_Ssl_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the target folder where the emails are to be moved.
        /// </summary>
        internal static string MoveIMapMailMessages_ToFolderName_Description {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_ToFolderName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Destination folder.
        /// </summary>
        internal static string MoveIMapMailMessages_ToFolderName_ScreenName {
            get {
                return ResourceManager.GetString("MoveIMapMailMessages_ToFolderName_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files to sending.
        /// </summary>
        internal static string SendSMTPMailMessage_Attachments {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Attachments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paths or Files names are invalid.
        /// </summary>
        internal static string SendSMTPMailMessage_Attachments_ArgumentException {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Attachments_ArgumentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path to the file (s) to send.
        /// </summary>
        internal static string SendSMTPMailMessage_Attachments_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Attachments_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bcc.
        /// </summary>
        internal static string SendSMTPMailMessage_Bcc {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Bcc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recipients of the hidden copy message.
        /// </summary>
        internal static string SendSMTPMailMessage_Bcc_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Bcc_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Body.
        /// </summary>
        internal static string SendSMTPMailMessage_Body {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Body", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The body of the message..
        /// </summary>
        internal static string SendSMTPMailMessage_Body_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Body_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request delivery report.
        /// </summary>
        internal static string SendSMTPMailMessage_DeliveryReportRequested_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_DeliveryReportRequested_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request delivery report.
        /// </summary>
        internal static string SendSMTPMailMessage_DeliveryReportRequested_ScreenName {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_DeliveryReportRequested_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sends email from a specified email address via an SMTP server.
        /// </summary>
        internal static string SendSMTPMailMessage_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This is a troubleshooting option last resort in case you are sure that everything is configured correctly.
        /// </summary>
        internal static string SendSMTPMailMessage_IgnoreCertCheck_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_IgnoreCertCheck_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IgnoreCertCheck.
        /// </summary>
        internal static string SendSMTPMailMessage_IgnoreCertCheck_Name {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_IgnoreCertCheck_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message uses HTML.
        /// </summary>
        internal static string SendSMTPMailMessage_IsBodyHtml {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_IsBodyHtml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Should the message use HTML.
        /// </summary>
        internal static string SendSMTPMailMessage_IsBodyHtml_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_IsBodyHtml_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path.
        /// </summary>
        internal static string SendSMTPMailMessage_Path {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Representation.
        /// </summary>
        internal static string SendSMTPMailMessage_Representation {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send SMTP Message.
        /// </summary>
        internal static string SendSMTPMailMessage_ScreenName {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subject.
        /// </summary>
        internal static string SendSMTPMailMessage_Subject {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Subject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The message subject..
        /// </summary>
        internal static string SendSMTPMailMessage_Subject_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Subject_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To.
        /// </summary>
        internal static string SendSMTPMailMessage_To {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_To", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recipients separated by a comma, semicolon, comma with space.
        /// </summary>
        internal static string SendSMTPMailMessage_To_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_To_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cc.
        /// </summary>
        internal static string SendSMTPMailMessage_Сс {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Сс", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The recipients of the carbon copy message.
        /// </summary>
        internal static string SendSMTPMailMessage_Сс_Description {
            get {
                return ResourceManager.GetString("SendSMTPMailMessage_Сс_Description", resourceCulture);
            }
        }
    }
}
