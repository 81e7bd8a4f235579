using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using GPT.Core.Models;
using System;

namespace Activities.ML.GPT
{
    /// <summary>
    /// Description: Provides a completion for an input prompt.
    /// Output: The answer.
    /// </summary>
    [LocalizableScreenName("CompleteQueryGPT_ScreenName", typeof(Properties.Resources)), LocalizableDescription("CompleteQueryGPT_Description", typeof(Properties.Resources)), LocalizableRepresentation("CompleteQueryGPT_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 40, 20)]
    public class CompleteQueryGPT : BaseGPTActivityWithEngine
    {
        /// <summary>
        /// The System Context for the conversation.
        /// </summary>
        [LocalizableScreenName("CompleteQueryGPT_SystemContext_ScreenName", typeof(Properties.Resources)), LocalizableDescription("CompleteQueryGPT_SystemContext_Description", typeof(Properties.Resources))]
        public string SystemContext { get; set; }


        /// <summary>
        /// The query to be executed.
        /// </summary>
        [LocalizableScreenName("CompleteQueryGPT_Query_ScreenName", typeof(Properties.Resources)), LocalizableDescription("CompleteQueryGPT_Query_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string Query { get; set; }

        /// <summary>
        /// Probability cutoff value for GPT model.
        /// </summary>
        [LocalizableScreenName("ConfigureChatGPTEngine_TopP_ScreenName", typeof(Properties.Resources)), LocalizableDescription("ConfigureChatGPTEngine_TopP_Description", typeof(Properties.Resources))]
        public double? TopP { get; set; }

        /// <summary>
        /// Maximal number of tokens to be generated.
        /// </summary>
        [LocalizableScreenName("ConfigureChatGPTEngine_MaxTokens_ScreenName", typeof(Properties.Resources)), LocalizableDescription("ConfigureChatGPTEngine_MaxTokens_Description", typeof(Properties.Resources))]
        public int? MaxTokens { get; set; }

        /// <summary>
        /// Probability threshold value for GPT model.
        /// </summary>
        [LocalizableScreenName("ConfigureChatGPTEngine_Temperature_ScreenName", typeof(Properties.Resources)), LocalizableDescription("ConfigureChatGPTEngine_Temperature_Description", typeof(Properties.Resources))]
        public double? Temperature { get; set; }

        /// <summary>
        /// The answer to the query.
        /// </summary>
        [LocalizableScreenName("CompleteQueryGPT_Answer_ScreenName", typeof(Properties.Resources)), LocalizableDescription("CompleteQueryGPT_Answer_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public string Answer { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Rejects null, empty and whitespace-only queries before any engine call. This is the
            // only activity here that checks its input itself; the rest hand input straight to the
            // engine.
            if (string.IsNullOrWhiteSpace(Query))
            {
                throw new ArgumentNullException("Query");
            }

            // Every option is nullable and is copied as given, so an unset TopP, MaxTokens or
            // Temperature stays null. The double values are narrowed to float, which may lose
            // precision beyond about seven significant digits, for example 0.123456789 becomes
            // roughly 0.1234568.
            GPTQueryOptions queryOptions;
            {
                queryOptions = new GPTQueryOptions
                {
                    TopP = (float?)TopP,
                    MaxTokens = MaxTokens,
                    Temperature = (float?)Temperature
                };
            }

            // SystemContext is optional and may be null. Blocking on .Result wraps engine errors
            // in an AggregateException.
            Answer = GPTEngine.CompleteQuery(Query, queryOptions, SystemContext, cancellationToken: CancellationToken).Result;
        }
    }
}
