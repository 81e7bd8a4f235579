/*
 * Adds retries to the base agent service's start and enumeration. A start always gets a first
 * attempt, and it retries only when RetryAgentStart is set. Every failure is logged and followed
 * by a delay of RetryPeriod seconds. Enumeration always makes up to 5 attempts, 350 ms apart. When
 * the attempts run out, each method throws InvalidOperationException without the last error
 * attached.
 */
using Agent.Hosting.Options;
using Agent.Hosting.Processes;
using Agent.Hosting.UserSessions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ObsaNex.MasterConnection.Credentials;

namespace Agent.Hosting
{
    /// <summary>
    /// Agent retry service.
    /// </summary>
    public sealed class AgentRetryService : AgentService
    {
        /// <summary>
        /// Read through the properties each time they are used in the retry loop.
        /// </summary>
        private readonly IOptions<RetryPolicyOptions> _retryOptions;

        /// <summary>
        /// Gets retry count to start agent.
        /// </summary>
        public int RetryCount => _retryOptions.Value.RetryCount;

        /// <summary>
        /// Gets retry period in seconds to start agent.
        /// </summary>
        public int RetryPeriod => _retryOptions.Value.RetryPeriod;

        /// <summary>
        /// Gets possibility to start agent retry.
        /// </summary>
        public bool StartRetryEnabled => _retryOptions.Value.RetryAgentStart;

        /// <summary>
        /// Retry agent service.
        /// </summary>
        /// <param name="userService">User service.</param>
        /// <param name="processService">Process service.</param>
        /// <param name="rdpServiceOptions">RDP client service options.</param>
        /// <param name="retryOptions">Retry configuration options.</param>
        /// <param name="logger">Logger.</param>
        public AgentRetryService(
            IUserService userService,
            IAgentProcessService processService,
            IOptions<RdpUserServiceOptions> rdpServiceOptions,
            IOptions<RetryPolicyOptions> retryOptions,
            ILogger<AgentService> logger)
            : base(
                userService,
                processService,
                rdpServiceOptions,
                logger)
        {
            _retryOptions = retryOptions;
        }

        /// <inheritdoc/>
        public override async Task<IAgent> StartAgentAsync(AgentCredentials agentCredentials, UserCredentials userCredentials, CancellationToken cancellationToken = default)
        {
            // After the first failure retries is 1, and the loop continues while enabled and
            // retries < RetryCount. With RetryCount 3 and retries enabled that gives 3 attempts,
            // with retries disabled 1 attempt. A RetryCount of 0 or 1 also gives 1 attempt.
            int retries = 0;
            do
            {
                try
                {
                    return await base.StartAgentAsync(agentCredentials, userCredentials, cancellationToken);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, string.Empty);
                    // This delay takes no cancellation token and also runs after the final failed
                    // attempt, before the exception is thrown.
                    await Task.Delay(TimeSpan.FromSeconds(RetryPeriod));
                    retries++;
                }
            }
            while (StartRetryEnabled && retries < RetryCount);
            throw new InvalidOperationException("Cannot start agent cause previous Exception");
        }

        /// <inheritdoc />
        public override async Task<IAgent[]> GetAgentsAsync(CancellationToken cancellationToken = default)
        {
            // Five attempts in all: retries reaches 5 after the fifth failure and the loop ends.
            int retries = 0;
            do
            {
                try
                {
                    return await base.GetAgentsAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, string.Empty);
                    // Cancelling the token during this delay throws out of the loop instead of
                    // retrying.
                    await Task.Delay(TimeSpan.FromMilliseconds(350), cancellationToken).ConfigureAwait(false);
                    retries++;
                }
            }
            while (retries < 5);
            throw new InvalidOperationException("Cannot enumerate agents");
        }
    }
}
