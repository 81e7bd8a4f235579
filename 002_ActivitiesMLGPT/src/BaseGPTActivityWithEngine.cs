using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.ML.GPT
{
    /// <summary>
    /// Base class for all GPT activities
    /// </summary>
    [Image(typeof(BaseGPTActivityWithEngine),"Activities.ML.GPT.Icons.GPT.png")]
    [LocalizablePath("BaseGPTActivityWithEngine_Path", typeof(Properties.Resources))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Unattended, PlatformCompatibilityTypes.Studio)]
    public abstract class BaseGPTActivityWithEngine : Activity
    {
        /// <summary>
        /// The GPT engine with an instantiated client.
        /// </summary>
        [LocalizableScreenName("BaseGPTActivityWithEngine_GPTEngine_ScreenName", typeof(Properties.Resources)), LocalizableDescription("BaseGPTActivityWithEngine_GPTEngine_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public global::GPT.Core.IGPTEngine GPTEngine { get; set; }
    }
}
