// Stand-in for IAgentInfo/AgentInfo from the in-house EVVIVIO.RPA.Contracts package: the account
// Master tells an agent host to start an agent under.
namespace EVVIVIO.RPA.Contracts.Logon
{
    public interface IAgentInfo
    {
        string Id { get; }
        string Login { get; }
        string Password { get; }
    }

    public class AgentInfo : IAgentInfo
    {
        public string Id { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
