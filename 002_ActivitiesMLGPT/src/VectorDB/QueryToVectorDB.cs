/*
 * Runs a semantic search on a vector database client. The query text and the number of wanted hits
 * go to the client, and the list it returns becomes the activity's output. The call blocks on the
 * client's task, so the results are ready when Execute returns.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Embeddings.Extensions;
using Embeddings.Models;
using System.Collections.Generic;

namespace Activities.ML.GPT.VectorDB
{
    /// <summary>
    /// Description: Queries a vector database semantically.
    /// </summary>
    [LocalizableScreenName("QueryToVectorDB_ScreenName", typeof(Properties.Resources)), LocalizableDescription("QueryToVectorDB_Description", typeof(Properties.Resources)), LocalizableRepresentation("QueryToVectorDB_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 50, 20)]
    internal class QueryToVectorDB : BaseVectorDBActivity
    {
        [LocalizableScreenName("QueryToVectorDB_VectorDB_ScreenName", typeof(Properties.Resources)), LocalizableDescription("QueryToVectorDB_VectorDB_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public global::Embeddings.IVectorDBClient VectorDB { get; set; }

        [LocalizableScreenName("QueryToVectorDB_Query_ScreenName", typeof(Properties.Resources)), LocalizableDescription("QueryToVectorDB_Query_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public string Query { get; set; }

        /// <summary>
        /// Defaults to 1, so unless changed the query asks for a single match. The value is passed
        /// on as it is, and nothing here checks it for zero or negative counts.
        /// </summary>
        [LocalizableScreenName("QueryToVectorDB_TopElements_ScreenName", typeof(Properties.Resources)), LocalizableDescription("QueryToVectorDB_TopElements_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public int TopElements { get; set; } = 1;

        [LocalizableScreenName("QueryToVectorDB_Results_ScreenName", typeof(Properties.Resources)), LocalizableDescription("QueryToVectorDB_Results_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public List<VectorDBQueryResult> Results { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // .Result blocks, and a failure or cancellation arrives wrapped in an
            // AggregateException. Each run replaces Results instead of adding to the earlier list.
            Results = VectorDB.Query(Query, TopElements, CancellationToken).Result;
        }
    }
}
