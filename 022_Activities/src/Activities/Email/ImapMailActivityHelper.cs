/*
 * Runs a caller-supplied IMAP action on a connected, authenticated ImapClient, all under one
 * cancellation token. That token merges the activity's own token with an optional overall
 * deadline. Before each step, context.CurrentStage is updated so that a timeout message can report
 * where the call stopped. The client is disposed as soon as the action returns, so the action must
 * finish all folder and message work inside itself.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Activities.Email.Models;
using Activities.Email.OAuth2ConnetionHelper;
using Activities.Email.Properties;
using MailKit.Net.Imap;
using MailKit.Security;

namespace Activities.Email
{
    internal static class ImapMailActivityHelper
    {
        internal static async Task PerformImapActionAsync(ImapConnectionOptions options, ImapOperationContext context, Func<ImapClient, CancellationToken, Task> action)
        {
            // TimeOut is given in seconds and bounds the whole call, the action included. A value
            // of 0 or less means no limit. For example, 30 creates a source that cancels after 30
            // seconds.
            var timeout = options.TimeOut > 0 ? TimeSpan.FromSeconds(options.TimeOut) : Timeout.InfiniteTimeSpan;

            using var cancellationTokenSourseWithTimeout = new CancellationTokenSource(timeout);
            // Linking the two tokens lets either the activity's cancellation or the deadline stop
            // every awaited step through a single token, which is also handed to the action.
            using var mergedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(context.Activity.CancellationToken, cancellationTokenSourseWithTimeout.Token);
            var mergedToken = mergedCancellationTokenSource.Token;

            context.CurrentStage = Resources.IMapMailMessages_Stage_InitializingClient;
            try
            {
                using var client = new ImapClient();
                // MailKit's per-command Timeout is in milliseconds, so a TimeOut of 30 becomes
                // 30000. Otherwise the client keeps its default.
                if (options.TimeOut > 0)
                    client.Timeout = options.TimeOut * 1000;

                // When Ssl is true, TLS starts at connect time. When it is false, the connection
                // is upgraded with STARTTLS only if the server offers it.
                var socketOptions = options.Ssl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTlsWhenAvailable;

                context.CurrentStage = Resources.IMapMailMessages_Stage_ConnectingToServer;
                await client.ConnectAsync(options.Server, options.Port, socketOptions, mergedToken);

                if (options.IsOAuthOption)
                {
                    context.CurrentStage = Resources.IMapMailMessages_Stage_AuthenticatingOAuth2;
                    var oauth2 = OAuth2ConnectionHelper.GetOAuth2(options.ClientID, options.TenantID, options.Email);
                    await client.AuthenticateAsync(oauth2, mergedToken);
                }
                else
                {
                    context.CurrentStage = Resources.IMapMailMessages_Stage_AuthenticatingLoginPassword;
                    // A non-empty plain Password takes precedence. Otherwise the SecureString is
                    // unwrapped.
                    var password = string.IsNullOrEmpty(options.Password) ? SecureStringToString(options.SecurePassword) : options.Password;
                    await client.AuthenticateAsync(options.Email, password, mergedToken);
                }

                await action(client, mergedToken);
            }
            catch(Exception ex) when (cancellationTokenSourseWithTimeout.IsCancellationRequested)
            {
                throw CreateTimeoutException(ex, options, context);
            }
        }

        /// <summary>
        /// The stage passed in is the last CurrentStage set, which names the step that was running
        /// when the deadline hit.
        /// </summary>
        private static TimeoutException CreateTimeoutException(Exception ex,
            ImapConnectionOptions options,
            ImapOperationContext context)
            => new TimeoutException(string.Format(Resources.IMapMailMessages_TimeoutExceptionMessage,
                context.Activity.Name,
                context.CurrentStage,
                options.Server,
                options.Port,
                options.TimeOut), ex);

        private static string SecureStringToString(SecureString secureString)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // This runs in finally, so the unmanaged copy is zeroed and freed even when the
                // string conversion throws.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }
    }
}
