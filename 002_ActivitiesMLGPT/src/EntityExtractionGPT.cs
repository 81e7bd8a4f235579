using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace Activities.ML.GPT
{
    /// <summary>
    /// Description: Uses a GPT model to extract entities from a text document. The GPT model uses in-context learning/few-shot learning to determine which entities should be extracted.
    /// </summary>
    [LocalizableScreenName("EntityExtractionGPT_ScreenName", typeof(Properties.Resources)), LocalizableDescription("EntityExtractionGPT_Description", typeof(Properties.Resources)), LocalizableRepresentation("EntityExtractionGPT_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 40, 30)]
    public class EntityExtractionGPT : BaseGPTActivityWithEngine
    {
        /// <summary>
        /// The text document from which to extract the entities.
        /// </summary>
        [LocalizableScreenName("EntityExtractionGPT_TextDocument_ScreenName", typeof(Properties.Resources)), LocalizableDescription("EntityExtractionGPT_TextDocument_Description", typeof(Properties.Resources))]
        [Options(0)]
        [IsRequired(true)]
        public string TextDocument { get; set; }

        /// <summary>
        /// A dictionary containing the entities to extract. The keys are the entity names, the values descriptions of the entities.
        /// </summary>
        [LocalizableScreenName("EntityExtractionGPT_Entities_ScreenName", typeof(Properties.Resources)), LocalizableDescription("EntityExtractionGPT_Entities_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public Dictionary<string, string> Entities { get; set; }

        /// <summary>
        /// A dictionary containing the found entities. The keys are the entity names, the values descriptions of the entities.
        /// </summary>
        [LocalizableScreenName("EntityExtractionGPT_Result_ScreenName", typeof(Properties.Resources)), LocalizableDescription("EntityExtractionGPT_Result_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public Dictionary<string, string> Result { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Entities maps each entity name to a description, and Result keeps the same shape. No
            // null check is made on TextDocument or Entities here, so how empty or missing input
            // is handled is left to the engine. The call blocks on .Result, so engine failures
            // come back wrapped in an AggregateException.
            Result = GPTEngine.ExtractEntitiesFromText(TextDocument, Entities, CancellationToken).Result;
        }
    }
}
