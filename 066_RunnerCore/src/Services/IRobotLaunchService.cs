/*
 * Declares the life-cycle transitions of a robot launch: start, stop with completion or failure,
 * forced stop, and entering and leaving waiting. Each transition takes a launch and a launches
 * folder and returns an IRobotLaunch.
 */
using Runner.Core.RobotLaunch;
using Runner.Core.Statuses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Runner.Core.Services;

public interface IRobotLaunchService
{
	/// <summary>
	/// Takes no folder, unlike the transitions below.
	/// </summary>
	IRobotLaunch CreateLaunch();

	IRobotLaunch ForceStop(IRobotLaunch launchToStop, string launchesFolder);

	IRobotLaunch Start(IRobotLaunch launchToStart, string launchesFolder);

	IRobotLaunch StopWithComplete(IRobotLaunch launchToStop, string launchesFolder);

	IRobotLaunch StopWithFailure(IRobotLaunch launchToStop, string launchesFolder);

	IRobotLaunch StartRobotWaiting(IRobotLaunch launchToWait, string launchesFolder);

	IRobotLaunch StopRobotWaiting(IRobotLaunch launchToResume, string launchesFolder);

	Task<List<IRobotLaunch>> LoadRobotLaunchesAsync(string launchesFolder);

	/// <summary>
	/// Qualified as Statuses.TaskStatus because System.Threading.Tasks also defines a TaskStatus.
	/// </summary>
	Task<Statuses.TaskStatus> GetLastContactStatusAsync(string launchesFolder);
}
