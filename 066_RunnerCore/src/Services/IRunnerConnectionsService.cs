/*
 * Exposes the master connector and the queue hub connection, and raises property-change
 * notifications so observers can react when they change.
 */
using ObsaNex.MasterConnection.MasterConnectors;
using ObsaNex.MasterConnection.QueueHost;
using System.ComponentModel;

namespace Runner.Core.Services;

public interface IRunnerConnectionsService : INotifyPropertyChanged
{
	MasterConnector MasterConnector { get; }
	IQueueHubConnection QueueConnection { get; }
	/// <summary>
	/// Builds the master connector from a URI and login credentials.
	/// </summary>
	void CreateMasterConnector(string uri, string login, string password);
}
