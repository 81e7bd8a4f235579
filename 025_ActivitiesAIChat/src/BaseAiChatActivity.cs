/*
 * Abstract base shared by the chat activities: it carries the platform compatibility, localization
 * path and icon attributes, so each derived activity inherits them.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.AIChat
{
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.MacOS)]
    [LocalizablePath("BasePath", typeof(Properties.Resources))]
    [Image(typeof(BaseAiChatActivity), "Activities.AIChat.Icons.AIChat.png")]
    public abstract class BaseAiChatActivity: Activity
    {
        protected BaseAiChatActivity() : base()
        {
        }
    }
}
