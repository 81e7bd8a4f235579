/*
 * Writes an in-memory vector database to a file path chosen by the user. In the other direction,
 * the load option of CreateInMemoryVectorDB reads a file into a new instance.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using System.Linq;

namespace Activities.ML.GPT.VectorDB
{
    /// <summary>
    /// Description: Saves an in-memory vector database to a file.
    /// </summary>
    [LocalizableScreenName("SaveInMemoryVectorDBInFile_ScreenName", typeof(Properties.Resources)), LocalizableDescription("SaveInMemoryVectorDBInFile_Description", typeof(Properties.Resources)), LocalizableRepresentation("SaveInMemoryVectorDBInFile_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 50, 40)]
    internal class SaveInMemoryVectorDBInFile : BaseVectorDBActivity
    {
        /// <summary>
        /// Typed as the concrete InMemoryVectorDB rather than IVectorDBClient, so only that
        /// in-memory type can be saved, such as the Instance output of CreateInMemoryVectorDB.
        /// </summary>
        [LocalizableScreenName("SaveInMemoryVectorDBInFile_VectorDB_ScreenName", typeof(Properties.Resources)), LocalizableDescription("SaveInMemoryVectorDBInFile_VectorDB_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        public Vector.InMemoryVectorDB VectorDB { get; set; }

        [LocalizableScreenName("SaveInMemoryVectorDBInFile_PathToFile_ScreenName", typeof(Properties.Resources)), LocalizableDescription("SaveInMemoryVectorDBInFile_PathToFile_Description", typeof(Properties.Resources))]
        [IsRequired(isRequired: true)]
        [IsFilePathChooser(enumType: VALVINOR.Enums.FileType.Any, isMandatory: true)]
        public string PathToFile { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Runs synchronously and is given no cancellation token, unlike the other vector
            // database activities, so CancellationToken plays no part here.
            VectorDB.SaveToFile(PathToFile);
        }
    }
}
