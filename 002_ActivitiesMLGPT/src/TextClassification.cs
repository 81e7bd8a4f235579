using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using System.Collections.Generic;

namespace Activities.ML.GPT
{
    /// <summary>
    /// Description: Takes in a text document and a dictionary of k labels with descriptors and picks the descriptor that is best suited for describing the given text.
    /// 
    /// Input:
    /// 
    /// TextDocument - The text that should be classified.
    /// Classes - A dictionary mapping labels to descriptors.
    /// Output:
    /// 
    /// ResultClass - The label that the GPT model determined to be most appropriate for TextDocument.
    /// Accuracy - How sure the engine is about the chosen label.
    /// </summary>
    [LocalizableScreenName("TextClassification_ScreenName", typeof(Properties.Resources)), LocalizableDescription("TextClassification_Description", typeof(Properties.Resources)), LocalizableRepresentation("TextClassification_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 40, 40)]
    public class TextClassification : BaseGPTActivityWithEngine
    {
        /// <summary>
        /// The text to be classified.
        /// </summary>
        [LocalizableScreenName("TextClassification_TextDocument_ScreenName", typeof(Properties.Resources)), LocalizableDescription("TextClassification_TextDocument_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string TextDocument { get; set; }

        /// <summary>
        /// A dictionary where the keys are the labels and the values the descriptors.
        /// </summary>
        [LocalizableScreenName("TextClassification_Classes_ScreenName", typeof(Properties.Resources)), LocalizableDescription("TextClassification_Classes_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public Dictionary<string, string> Classes { get; set; }

        /// <summary>
        /// The chosen label.
        /// </summary>
        [LocalizableScreenName("TextClassification_ResultClass_ScreenName", typeof(Properties.Resources)), LocalizableDescription("TextClassification_ResultClass_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public string ResultClass { get; set; }

        /// <summary>
        /// How sure is the engine about this choice. If below a certain threshold the result can be assumed to be incorrect.
        /// </summary>
        [LocalizableScreenName("TextClassification_Accuracy_ScreenName", typeof(Properties.Resources)), LocalizableDescription("TextClassification_Accuracy_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public int Accuracy { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Blocks until the engine returns both values, and wraps any engine failure in an
            // AggregateException.
            var result = GPTEngine.ClassifyText(TextDocument, Classes, CancellationToken).Result;
            // ResultClass is expected to be one of the keys of Classes, the label rather than its
            // descriptor.
            ResultClass = result.Class;
            // Accuracy is an integer. How far it can range, and where a result stops being
            // trustworthy, is set by the engine; no threshold is applied here.
            Accuracy = result.Accuracy;
        }
    }
}
