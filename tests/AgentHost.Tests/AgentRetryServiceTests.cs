using Agent.Hosting;
using Agent.Hosting.Options;
using Agent.Hosting.Processes;
using Agent.Hosting.UserSessions;
using Agent.Rdp;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using ObsaNex.Helpers;
using ObsaNex.MasterConnection.Credentials;
using Xunit;

namespace AgentHost.Tests;

/// <summary>The Windows agent service: a user with no session is logged on, and a failed start is retried per RetryPolicyOptions.</summary>
public sealed class AgentRetryServiceTests
{
    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 1)]
    public async Task StartAgent_FailingLogOn_IsTriedRetryCountTimes(bool retry, int attempts)
    {
        var users = new FailingUserService();
        var service = new AgentRetryService(users, new UnusedProcessService(), Options.Create(new RdpUserServiceOptions()),
            Options.Create(new RetryPolicyOptions { RetryAgentStart = retry, RetryCount = 3, RetryPeriod = 0 }),
            NullLogger<AgentService>.Instance);
        var userName = UserName.Parse(@"DOMAIN\robot");

        await Assert.ThrowsAsync<InvalidOperationException>(() => service.StartAgentAsync(
            new AgentCredentials(new Uri("http://127.0.0.1:1/"), "agent-1"), new UserCredentials(userName, "pwd")));
        Assert.Equal(attempts, users.LogOns);
    }

    private sealed class FailingUserService : IUserService
    {
        public int LogOns;

        public Task<IUserSession> LogOnAsync(UserName userName, string password, CancellationToken cancellationToken = default)
        {
            Interlocked.Increment(ref LogOns);
            throw new InvalidOperationException("RDP logon failed.");
        }

        public IEnumerable<IUserSession> EnumerateSessions() => Array.Empty<IUserSession>();
    }

    private sealed class UnusedProcessService : IAgentProcessService
    {
        public IAgent StartAgent(IUserSession session, AgentCredentials agentCredentials) => throw new NotSupportedException();

        public IAgent[] GetAgents() => throw new NotSupportedException();
    }
}
