using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Microsoft.Win32;
using Activities.OpenAI.ChatGPT.Properties;
using ChatGPT;

namespace Activities.ChatGPT
{
    /// <summary>
    /// Activity to configure ChatGPT engine
    /// </summary>
    [LocalizableScreenName(nameof(Resources.ConfigureChatGPTEngine_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ConfigureChatGPTEngine_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ConfigureChatGPTEngine_Representation), typeof(Resources))]
    [LocalizablePath(nameof(Resources.ConfigureChatGPTEngine_Path), typeof(Resources))]
    [Image(typeof(ConfigureChatGPTEngine), @"Activities.OpenAI.ChatGPT.Icons.ChatGPT.png")]
    [PlatformCompatibility(
         PlatformCompatibilityTypes.Javascript,
         PlatformCompatibilityTypes.Windows)]
    [PathIndex(140, 40, 10, 10)]
    public class ConfigureChatGPTEngine : Activity
    {
        /// <summary>
        /// APIKey for the ChatGPT
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ConfigureChatGPTEngine_APIKey_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ConfigureChatGPTEngine_APIKey_Description), typeof(Resources))]
        [IsRequired(true)]
        public string APIKey
        {
            // IsRequired marks the setting as mandatory in the designer, but Execute still repeats
            // the check at run time.
            get; set;
        }

        /// <summary>
        /// ChatGPT model to be used
        /// </summary>

        [LocalizableScreenName(nameof(Resources.ConfigureChatGPTEngine_Model_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ConfigureChatGPTEngine_Model_Description), typeof(Resources))]
        public global::ChatGPT.ChatGPTModels.Model Model
        {
            get; set;
        }

        /// <summary>
        /// ChatGPT engine instance
        /// </summary>

        [LocalizableScreenName(nameof(Resources.ConfigureChatGPTEngine_GPTEngine_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ConfigureChatGPTEngine_GPTEngine_Description), typeof(Resources))]
        [IsOut(true)]
        public ChatGPTEngine GPTEngine
        {
            // Output for later steps; it is only assigned after the key check passes, so
            // downstream steps never see an engine built from a blank key.
            get; set;
        }
        /// <summary>
        /// Triggers execution of code. Any and all code to be executed should be within this
        /// method. At the end of execution, if any values need to be assigned to output properties, 
        /// they should be set within this method.
        /// </summary>
        /// <param name="optionID">Integer value indicating which option was selected if the activity
        /// has multiple points of origin.</param>
        public override void Execute(int? optionID)
        {
            // Rejects null, empty and whitespace-only keys before any engine is built, so a failed
            // check leaves GPTEngine untouched from any earlier run.
            if (string.IsNullOrWhiteSpace(APIKey))
                throw new ArgumentNullException(nameof(APIKey));

            // Model is never checked here; if left unset it keeps the enum's default value and
            // that is what the engine receives.
            GPTEngine = new ChatGPTEngine(APIKey, Model);

            // Nothing follows the assignment; the activity has a single outcome and optionID is
            // ignored.
            return;
        }
    }
}
