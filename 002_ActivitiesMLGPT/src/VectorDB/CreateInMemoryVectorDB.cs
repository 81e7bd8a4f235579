/*
 * Builds a new in-memory vector database around the chosen embedding engine and, depending on the
 * selected option, either leaves it empty or fills it from a file. The new database becomes the
 * activity's output. GetRepresentation maps the same two options to their display texts.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Embeddings.Extensions;
using System.Linq;

namespace Activities.ML.GPT.VectorDB
{/// <summary>
 /// Description: Creates an in-memory vector database that can be queried semantically.
 /// </summary>
    [LocalizableScreenName("CreateInMemoryVectorDB_ScreenName", typeof(Properties.Resources)),
     LocalizableOptionList(typeof(Properties.Resources), "CreateInMemoryVectorDB_Option0", "CreateInMemoryVectorDB_Option1"),
     LocalizableDescription("CreateInMemoryVectorDB_Description", typeof(Properties.Resources))]
    [PathIndex(140, 50, 10)]
    internal class CreateInMemoryVectorDB : BaseVectorDBActivity
    {
        [LocalizableScreenName("CreateInMemoryVectorDB_EmbeddingEngine_ScreenName", typeof(Properties.Resources)), LocalizableDescription("CreateInMemoryVectorDB_EmbeddingEngine_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public global::Embeddings.IEmbeddingEngine EmbeddingEngine { get; set; }

        /// <summary>
        /// Marked Options(1), so this path matters only for the load option. Execute reads it
        /// nowhere else, and it is ignored when option 0 creates an empty database.
        /// </summary>
        [LocalizableScreenName("CreateInMemoryVectorDB_PathToFile_ScreenName", typeof(Properties.Resources)), LocalizableDescription("CreateInMemoryVectorDB_PathToFile_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        [Options(1)]
        [IsFilePathChooser(enumType: VALVINOR.Enums.FileType.Any, isMandatory: true)]
        public string PathToFile { get; set; }

        [LocalizableScreenName("CreateInMemoryVectorDB_Instance_ScreenName", typeof(Properties.Resources)), LocalizableDescription("CreateInMemoryVectorDB_Instance_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public Vector.InMemoryVectorDB Instance { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Constructed before the switch, so every option, including a null or unexpected
            // optionID, leaves Instance holding a usable empty database instead of unset.
            Instance = new Vector.InMemoryVectorDB(EmbeddingEngine);
            switch (optionID)
            {
                case 0:
                    // Create new empty instance
                    break;
                // Loads into the instance just built, so the loaded database uses the embedding
                // engine selected in this activity.
                case 1:
                    // Load from file
                    Instance.LoadFromFile(PathToFile);
                    break;
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            // A null optionID, or any option other than 0 and 1, falls through to an empty string.
            // For example, optionID 2 gives "".
            if (optionID.HasValue)
            {
                switch (optionID)
                {
                    case 0:
                        return Activities.ML.GPT.Properties.Resources.CreateInMemoryVectorDB_Representation_Option0;
                    case 1:
                        return Activities.ML.GPT.Properties.Resources.CreateInMemoryVectorDB_Representation_Option1;
                }
            }
            return string.Empty;
        }
    }
}
