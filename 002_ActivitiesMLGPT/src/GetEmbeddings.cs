using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.ML.GPT
{
    /// <summary>
    /// Description:  This activity converts a text string into a numeric vector (embeddings). The embeddings can, for example, be used to compute similarity of the input string to other strings, such as in a vector database.
    /// Example: GetEmbeddings("hello world", out var embeddings)
    /// </summary>
    [LocalizableScreenName("GetEmbeddings_ScreenName", typeof(Properties.Resources)), LocalizableDescription("GetEmbeddings_Description", typeof(Properties.Resources)), LocalizableRepresentation("GetEmbeddings_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 30 , 10)]
    [PlatformCompatibility(PlatformCompatibilityTypes.Unattended, PlatformCompatibilityTypes.Studio)]
    public class GetEmbeddings : Embeddings.BaseEmbeddingActivity
    {
        /// <summary>
        /// The embedding engine to use.
        /// </summary>
        [LocalizableScreenName("GetEmbeddings_EmbeddingEngine_ScreenName", typeof(Properties.Resources)), LocalizableDescription("GetEmbeddings_EmbeddingEngine_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public global::Embeddings.IEmbeddingEngine EmbeddingEngine { get; set; }

        /// <summary>
        /// The string to encode into embeddings.
        /// </summary>
        [LocalizableScreenName("GetEmbeddings_Text_ScreenName", typeof(Properties.Resources)), LocalizableDescription("GetEmbeddings_Text_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string Text { get; set; }

        /// <summary>
        /// The embedding vector.
        /// </summary>
		[LocalizableScreenName("GetEmbeddings_Embeddings_ScreenName", typeof(Properties.Resources)), LocalizableDescription("GetEmbeddings_Embeddings_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public global::Embeddings.Models.VectorEmbeddings Embeddings { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Blocks on the engine call with .Result, so Execute runs synchronously and any
            // failure from the engine surfaces wrapped in an AggregateException, not the original
            // exception type. The activity's CancellationToken is passed through, so a cancelled
            // run can end the call early. No null or empty check is made on Text here, so how
            // blank input is handled is left to the engine.
            Embeddings = EmbeddingEngine.GetEmbeddings(Text, CancellationToken).Result;
        }
    }
}
