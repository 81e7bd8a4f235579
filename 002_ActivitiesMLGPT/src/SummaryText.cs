using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using System.Linq;

namespace Activities.ML.GPT
{
    /// <summary>
    /// Description:Takes in a text document and a list of questions, returns a Summary of the documents that has an answer to every question.
    /// It will also try to extract keywords from the document and add them at the end of the summarized document.
    /// </summary>
    [LocalizableScreenName("SummaryText_ScreenName", typeof(Properties.Resources)), LocalizableDescription("SummaryText_Description", typeof(Properties.Resources)), LocalizableRepresentation("SummaryText_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 40, 50)]
    public class SummaryText : BaseGPTActivityWithEngine
    {
        /// <summary>
        /// The text document to summarize.
        /// </summary>
        [LocalizableScreenName("SummaryText_TextDocument_ScreenName", typeof(Properties.Resources)), LocalizableDescription("SummaryText_TextDocument_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string TextDocument { get; set; }

        /// <summary>
        /// Questions for summary.
        /// </summary>
        [LocalizableScreenName("SummaryText_Questions_ScreenName", typeof(Properties.Resources)), LocalizableDescription("SummaryText_Questions_Description", typeof(Properties.Resources))]
        public string Questions { get; set; }

        /// <summary>
        /// The resulting summary.
        /// </summary>
        [LocalizableScreenName("SummaryText_Summary_ScreenName", typeof(Properties.Resources)), LocalizableDescription("SummaryText_Summary_Description", typeof(Properties.Resources))]
        [IsOut(false)]
        public string Summary { get; set; }

        /// <summary>
        /// Activity entry point.
        /// </summary>
        /// <param name="optionID">The current option identifier.</param>
        public override void Execute(int? optionID)
        {
            // Questions is not marked required and may be null or empty. It is passed on
            // unchanged, and whatever the engine does with a missing value decides the result. The
            // call blocks on .Result, so engine failures come back wrapped in an
            // AggregateException.
            Summary = GPTEngine.SummaryText(TextDocument, Questions, CancellationToken).Result;
        }
    }
}
