// Namespaces AgentHostBackgroundService imports but uses nothing from here; declared so its usings resolve.
namespace BR.Agent.Forms.Version { }
namespace BR.Agent.Host.Utils { }
namespace ObsaNex.Uris { }
