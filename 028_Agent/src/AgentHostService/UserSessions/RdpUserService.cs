using Agent.Hosting.Options;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using Microsoft.Extensions.Options;
using ObsaNex.Helpers;
using System.Diagnostics;
using System.Runtime.Versioning;
using System.Security;

namespace AgentHostService.UserSessions
{
    /// <summary>
    /// Uses <see cref="IRdpClient"/> to logon a user.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public sealed class RdpUserService : IUserService
    {
        private readonly IRdpClientFactory _rdpClientFactory;
        private readonly ISessionService _sessionService;
        private readonly RdpUserServiceOptions _options;
        private IRdpClient? _rdpClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="RdpUserService"/> class.
        /// </summary>
        /// <param name="rdpClientFactory">The RDP client factory.</param>
        /// <param name="sessionService">The session service.</param>
        /// <param name="options">Options with configuration.</param>
        /// <exception cref="ArgumentNullException">All the arguments cannot be <see langword="null"/>.</exception>
        public RdpUserService(IRdpClientFactory rdpClientFactory, ISessionService sessionService, RdpUserServiceOptions options)
        {
            _rdpClientFactory = rdpClientFactory ?? throw new ArgumentNullException(nameof(rdpClientFactory));
            _sessionService = sessionService ?? throw new ArgumentNullException(nameof(sessionService));
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdpUserService"/> class.
        /// </summary>
        /// <param name="rdpClientFactory">The RDP client factory.</param>
        /// <param name="sessionService">The session service.</param>
        /// <param name="options">Options with configuration.</param>
        /// <exception cref="ArgumentNullException">All the arguments cannot be <see langword="null"/>.</exception>
        public RdpUserService(IRdpClientFactory rdpClientFactory, ISessionService sessionService, IOptions<RdpUserServiceOptions> options) : this(rdpClientFactory, sessionService, options?.Value!)
        {
        }

        /// <inheritdoc/>
        public async Task<IUserSession> LogOnAsync(UserName userName, string password, CancellationToken cancellationToken = default)
        {
            // An active session for this user makes the call fail before any RDP client is
            // created; an inactive one is reconnected over by a new connection.
            var session = this.FindSession(userName);
            if (session is not null && session.IsActive)
            {
                throw new InvalidOperationException("Session is already active.");
            }

            // Any previous client is disconnected first, so at most one RDP client is held through
            // this field.
            if (_rdpClient is not null)
            {
                await CloseClientAsync();
            }

            // The client kind is pushed into the factory on every logon, so a changed
            // UseLegacyRdpClient option applies to the next client created.
            CheckRdpFactorySettings();
            IRdpClient rdpClient = _rdpClientFactory.CreateClient();
            RdpConnectionOptions connectionOptions = CreateRdpConnectionOptions(userName, password);

            // The session only exists after the connection completes, so the lookup must come
            // after this await.
            await rdpClient.ConnectAsync(connectionOptions, cancellationToken).ConfigureAwait(false);

            // A second lookup is needed because the one above ran before the logon; a null here
            // means the connection succeeded but no matching session appeared.
            var userSession = this.FindSession(userName);
            if (userSession is null)
            {
                throw new InvalidOperationException($"Unable to find a session (user name: {userName})");
            }
            // Ties the session to the RDP client process that created it.
            userSession.Source = rdpClient.Process;
            return userSession;
        }

        /// <summary>
        /// Closes the RDP connection client performing logoff.
        /// </summary>
        public async Task CloseClientAsync()
        {
            if (_rdpClient is null)
            {
                return;
            }

            // The field is cleared only after a successful disconnect; if DisconnectAsync throws,
            // the client stays stored and the next call tries again.
            await _rdpClient.DisconnectAsync().ConfigureAwait(false);
            _rdpClient = null;
        }

        /// <summary>
        /// Enumerates known sessions
        /// </summary>
        /// <returns>Sessions.</returns>
        public IEnumerable<IUserSession> EnumerateSessions()
        {
#pragma warning disable VSTHRD002 // Avoid problematic synchronous waits
            // Blocks the calling thread until the session list is available, because the interface
            // member is synchronous.
            return _sessionService.GetSessionsAsync().Result;
#pragma warning restore VSTHRD002 // Avoid problematic synchronous waits
        }

        private RdpConnectionOptions CreateRdpConnectionOptions(UserName userName, string password)
        {
            // Always connects to the local machine's default RDP port, so sessions are created on
            // this host at a fixed 1920x1080 desktop.
            return new RdpConnectionOptions
            {
                UserName = userName,
                Password = password,
                Host = "127.0.0.1",
                Port = 3389,
                DesktopWidth = 1920,
                DesktopHeight = 1080
            };
        }

        private void CheckRdpFactorySettings()
        {
            RdpClientKind rdpClientKind = _options.UseLegacyRdpClient ? RdpClientKind.Legacy : RdpClientKind.Modern;
            _rdpClientFactory.SetRdpClientKind(rdpClientKind);
        }
    }
}
