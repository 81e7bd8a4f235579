/*
 * Asks the GPT engine to write a TransformDataTable method that builds a new DataTable from the
 * activity's table according to a user description, then runs it and stores the returned table in
 * Result. It follows the same path as SmartDataTableCheck: a column-aware system prompt, markdown
 * extraction and cleanup, and rewriting of the method into an immediately called lambda. A
 * temporary DataTable variable is also kept in Context for the call. If no usable code is found,
 * it throws before anything runs.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using CodeContractor;
using GPT.Core.Models;
using NLog;
using System;
using System.Data;

namespace Activities.ML.GPT.Actions
{
    [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Representation), typeof(Properties.Resources))]
    [PathIndex(new[] { 140, 40, 80 })]
    public class SmartDataTableRowTransformation : BaseGPTDataTableActivity
    {
        [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Description_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Description_Description), typeof(Properties.Resources))]
        [IsRequired(true)]
        public string Description { get; set; }

        [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Result_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Result_Description), typeof(Properties.Resources))]
        [IsOut(true, false)]
        public DataTable Result { get; set; }

        public override void Execute(int? optionID)
        {
            var systemContext = SmartCodeHelper.GetSystemContext(DataTable);
            // Unlike the check activity, the template is given in prose rather than as a
            // signature, yet parsing still needs the answer to contain exactly
            // 'TransformDataTable(DataTable dt)'.
            var textQuery = $"### USER CONDITION: {Description}" + "\r\n" + "\r\n" +
                            $"### METHOD TEMPLATE: " + "\r\n" +
                            $"Method name (only this): TransformDataTable" + "\r\n" +
                            $"Input parameter: DataTable dt" + "\r\n" +
                            $"Output type (create new): DataTable";
            var gptAnswer = GPTEngine.CompleteQuery(textQuery, new GPTQueryOptions() { Temperature = 0.0F }, systemContext, CancellationToken).Result;
            var message = string.Format(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Message_ResponseFromLLM, gptAnswer);
            Logger.Write(LogLevel.Debug, message);

            var code = SmartCodeHelper.GetCodeFromMarkdown(gptAnswer);
            code = SmartCodeHelper.CodePreparation(code);
            code = GenerateVariableExpression(code);
            if (!string.IsNullOrWhiteSpace(code))
            {
                message = string.Format(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Message_CodeExecutable, code);
                Logger.Write(LogLevel.Debug, message);

                // The variable name matches the argument nameof(DataTable) written into the
                // generated call.
                Context.Add("DataTable", VALVINOR.Properties.LocalizedStrings.VariableScope_ScriptName, DataElementType.Simple, DataTable.GetType(),
                    DataTable, 0, false);
                // Result is whatever table the generated code returns. The prompt asks for a new
                // table, but the cast only needs a DataTable, and a null return becomes a null
                // Result without error.
                Result = (DataTable)Coder.ExecuteExpression(code, Coder.DefaultNamespaces, Context, typeof(DataTable));
                Context.Remove("DataTable");
            }
            else
            {
                throw new Exception(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableRowTransformation_Error_FailedToGenerateCode);
            }
        }

        // Parses the same way as the check activity but wraps the body in Func<DataTable,
        // DataTable>. For example, '{ var r = dt.Clone(); return r; }' becomes 'new
        // Func<DataTable, DataTable>(dt => { var r = dt.Clone(); return r; })(DataTable)'.
        private string GenerateVariableExpression(string text)
        {
            var startSign = "TransformDataTable(DataTable dt)";
            var startSignIndex = text.IndexOf(startSign);
            if (startSignIndex == -1)
            {
                return string.Empty;
            }
            text = text.Remove(0, startSignIndex + startSign.Length).Trim();

            // Drops anything after the method's closing brace, such as further methods or text;
            // unbalanced braces give empty.
            text = SmartCodeHelper.NormalizeBraces(text);
            if (text.StartsWith('{') && text.EndsWith('}'))
            {
                return $"new Func<DataTable, DataTable>(dt => {text})({nameof(DataTable)})";
            }
            // In the expression-bodied form, '=> dt.Copy();' becomes the lambda body ' dt.Copy()'.
            if (text.StartsWith("=>") && text.EndsWith(';'))
            {
                text = text.Substring(2).TrimEnd(';');
                return $"new Func<DataTable, DataTable>(dt => {text})({nameof(DataTable)})";
            }

            return string.Empty;
        }
    }
}
