/*
 * Gets an OAuth 2.0 access token for an IMAP mailbox through MSAL interactive sign-in and wraps it
 * as a MailKit SASL mechanism. GetOAuth2 builds a public client for the given app and tenant,
 * requests the fixed scopes, and blocks until a token arrives.
 */
using System.Collections.Generic;
using Microsoft.Identity.Client;
using MailKit.Security;

namespace Activities.Email.OAuth2ConnetionHelper
{
    public class OAuth2ConnectionHelper
    {
        private static readonly string LocalHostUri = "http://localhost/outlook";
        private static readonly string EmailName = "email";
        private static readonly string OfflineAccess = "offline_access";
        private static readonly string OutlookImapUri = "https://outlook.office.com/IMAP.AccessAsUser.All";

        public static SaslMechanismOAuth2 GetOAuth2(string clientid, string tenantid, string email)
        {
            var options = new PublicClientApplicationOptions
            {
                ClientId = clientid,
                TenantId = tenantid,
                RedirectUri = LocalHostUri,
            };

            IPublicClientApplication pca = PublicClientApplicationBuilder
                .CreateWithApplicationOptions(options)
                .Build();

            var scopes = new List<string> { EmailName, OfflineAccess, OutlookImapUri };
            var task = pca.AcquireTokenInteractive(scopes)
                .WithLoginHint(email)
                .WithPrompt(Prompt.NoPrompt)
                .ExecuteAsync();

            var result = task.GetAwaiter().GetResult();
            // The username comes from the signed-in account, not from the email argument.
            return new SaslMechanismOAuth2(result.Account.Username, result.AccessToken);
        }
    }
}
