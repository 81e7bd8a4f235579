/*
 * Gives GPT activities that work on a table a required DataTable input. SmartDataTableCheck and
 * SmartDataTableRowTransformation use it to build the model's prompt and pass it into the
 * generated code.
 */
using VALVINOR.Core.Attributes;
using System.Data;

namespace Activities.ML.GPT.Actions
{
    public abstract class BaseGPTDataTableActivity : BaseGPTActivityWithEngine
    {
        [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.BaseGPTDataTableActivity_DataTable_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.BaseGPTDataTableActivity_DataTable_Description), typeof(Properties.Resources))]
        [IsRequired(true)]
        public DataTable DataTable { get; set; }
    }
}
