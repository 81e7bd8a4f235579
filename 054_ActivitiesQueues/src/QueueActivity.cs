using Activities.Queues.Properties;
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Attributes = VALVINOR.Core.Attributes;

namespace Activities.Queues
{
    /// <summary>
    /// Base class of the queue activities.
    /// </summary>
    [LocalizablePath(nameof(Resources.Queues_Path), typeof(Resources))]
    [Attributes.Image(typeof(QueueActivity), "BR.BaseActivities.Icons.default.svg")]
    [PlatformCompatibility(
        PlatformCompatibilityTypes.BotAgentOnWindows,
        PlatformCompatibilityTypes.BotAgentOnLinux
    )]
    public abstract class QueueActivity : VALVINOR.Core.Activity
    {
    }
}
