/*
 * Abstract base for browser activities that also need a GPT engine, adding a required engine
 * setting and a required timeout in seconds that defaults to 60.
 */
using Activities.Web;
using VALVINOR.Core.Attributes;
using EVVIVIO.GPT.Engine;
using Activities.SmartWeb.Properties;

namespace Activities.SmartWeb.Activities
{
    public abstract class ABrowserWithGPTEngineActivity : ABrowserActivity 
    {
        [LocalizableScreenName(nameof(Resources.ABrowserWithGPTEngineActivity_GPTEngine_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ABrowserWithGPTEngineActivity_GPTEngine_Description), typeof(Resources))]
        [IsRequired(true)]
        public PIXGPTEngine GPTEngine { get; set; }

        /// <summary>
        /// Converts the seconds setting to milliseconds, so the default of 60 gives 60000.
        /// </summary>
        internal int TimeoutMilliseconds => TimeoutSeconds * 1000;
        [LocalizableScreenName(nameof(Resources.ABrowserWithGPTEngineActivity_TimeoutSeconds_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ABrowserWithGPTEngineActivity_TimeoutSeconds_Description), typeof(Resources))]
        [IsRequired(true)]
        public int TimeoutSeconds { get; set; } = 60;
    }
}
