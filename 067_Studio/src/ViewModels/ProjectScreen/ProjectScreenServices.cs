using Studio.Assistive;
using Studio.Notifications;
using Studio.Notifications.Handlers;
using Studio.Project;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces;
using VALVINOR.Master.Projects;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>The services MainViewModel receives and hands to every project screen it opens.</summary>
	public record ProjectScreenServices(
		IStudioPlatformOptions PlatformOptions,
		IScriptVisualStateManager ScriptVisualStateManager,
		IScriptTemplateManager ScriptTemplateManager,
		IProjectTemplateManager ProjectTemplateManager,
		IMasterProjects MasterProjects,
		IStudioNotificationManager NotificationManager,
		IStudioNotificationHandlerContainer NotificationHandlerContainer,
		IRoslynPadHostProvider RoslynPadHostProvider,
		ISolutionGenerator SolutionGenerator,
		ILayoutSerializer LayoutSerializer);
}
