/*
 * Adds a text document to a vector database client by handing over the text, the chunk size and
 * the overlap size together, then blocking until the client's asynchronous add has finished. The
 * next activity therefore sees the add already complete, and cancellation reaches the client
 * through the activity's token.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace Activities.ML.GPT.VectorDB
{
    /// <summary>
    /// Description: Adds a text document to a vector database.
    /// </summary>
    [LocalizableScreenName("AddDocumentToVectorDB_ScreenName", typeof(Properties.Resources)), LocalizableDescription("AddDocumentToVectorDB_Description", typeof(Properties.Resources)), LocalizableRepresentation("AddDocumentToVectorDB_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 50, 30)]
    internal class AddDocumentToVectorDB : BaseVectorDBActivity
    {
        /// <summary>
        /// The target database. Any IVectorDBClient fits here. The activity keeps no copy of the
        /// document and has no output, so the client is the only place the text ends up.
        /// </summary>
        [LocalizableScreenName("AddDocumentToVectorDB_VectorDB_ScreenName", typeof(Properties.Resources)), LocalizableDescription("AddDocumentToVectorDB_VectorDB_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public global::Embeddings.IVectorDBClient VectorDB { get; set; }

        /// <summary>
        /// The chunk size.
        /// </summary>
        [LocalizableScreenName("AddDocumentToVectorDB_ChunkSize_ScreenName", typeof(Properties.Resources)), LocalizableDescription("AddDocumentToVectorDB_ChunkSize_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public int ChunkSize { get; set; } = 1000;

        [LocalizableScreenName("AddDocumentToVectorDB_TextDocument_ScreenName", typeof(Properties.Resources)), LocalizableDescription("AddDocumentToVectorDB_TextDocument_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public string TextDocument { get; set; }

        /// <summary>
        /// Has no initializer, so the overlap is 0 unless it is set. It is passed on unchanged next
        /// to ChunkSize (default 1000), and neither value is checked here, so any rules on their
        /// range belong to the client.
        /// </summary>
        [LocalizableScreenName("AddDocumentToVectorDB_OverlappingChunkSize_ScreenName", typeof(Properties.Resources)), LocalizableDescription("AddDocumentToVectorDB_OverlappingChunkSize_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public int OverlappingChunkSize { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Wait() blocks the activity thread. A failed or cancelled add surfaces as an
            // AggregateException that wraps the client's exception, not as that exception itself.
            VectorDB.AddDocument(TextDocument, ChunkSize, OverlappingChunkSize, CancellationToken).Wait();
        }
    }
}
