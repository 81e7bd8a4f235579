/*
 * Carries IMAP connection settings between internal callers: the endpoint, encryption, password or
 * OAuth credentials, and a timeout. Every property is mutable and unvalidated.
 */
using System.Security;
 
 namespace Activities.Email.Models 
 {
     internal sealed class ImapConnectionOptions
     {
         internal int Port { get; set; }
 
         internal string Server { get; set; }
 
         /// <summary>
         /// Defaults to true, so encryption stays on unless a caller clears it.
         /// </summary>
         internal bool Ssl { get; set; } = true;
 
         internal string Email { get; set; }
 
         internal string Password { get; set; }
 
         internal SecureString SecurePassword { get; set; }
 
         internal string ClientID { get; set; }
 
         internal string TenantID { get; set; }
 
         internal int TimeOut { get; set; }
 
         internal bool IsOAuthOption { get; set; }
     }
 }
