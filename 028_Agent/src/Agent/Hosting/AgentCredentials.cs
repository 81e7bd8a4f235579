namespace Agent.Hosting
{
    /// <summary>
    /// Credetials to authenticate against RPA Master.
    /// </summary>
    public class AgentCredentials
    {
        /// <summary>
        /// Initializes a new instance of <see cref="AgentCredentials"/> class.
        /// </summary>
        /// <param name="uri">Uri to connect.</param>
        /// <param name="agentId">Identifier of the agent.</param>
        public AgentCredentials(Uri uri, string agentId)
        {
            // Values are stored as given, with no null or format checks.
            Uri = uri;
            AgentId = agentId;
        }

        /// <summary>
        /// Gets Uri of RPA Master hub.
        /// </summary>
        public Uri Uri { get; }

        /// <summary>
        /// Gets Idenitifier of the agent.
        /// </summary>
        public string AgentId { get; }
    }
}
