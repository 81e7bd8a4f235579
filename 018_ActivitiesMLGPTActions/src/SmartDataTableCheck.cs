/*
 * Asks the GPT engine to write a bool method that tests a DataTable against a user condition, runs
 * it on the activity's table and stores the answer in Result. The prompt describes the table's
 * columns and gives a method template. SmartCodeHelper reduces the reply to plain code, and
 * GenerateVariableExpression rewrites the method body into a lambda called on a script variable
 * named DataTable. That variable is added to Context only for the call and removed after it.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using CodeContractor;
using GPT.Core.Models;
using NLog;
using System;

namespace Activities.ML.GPT.Actions
{
    [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Representation), typeof(Properties.Resources))]
    [PathIndex(new[] { 140, 40, 70 })]
    public class SmartDataTableCheck : BaseGPTDataTableActivity
    {
        [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Condition_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Condition_Description), typeof(Properties.Resources))]
        [IsRequired(true)]
        public string Condition { get; set; }

        [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Result_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Result_Description), typeof(Properties.Resources))]
        [IsOut(true, false)]
        public bool Result { get; set; }

        public override void Execute(int? optionID)
        {
            var systemContext = SmartCodeHelper.GetSystemContext(DataTable);
            // The doubled braces in the interpolated string print as '{ }', so the model sees
            // 'bool DataTableCheck(DataTable dt) { };', and GenerateVariableExpression searches
            // the answer for that signature.
            var textQuery = $"### USER CONDITION: {Condition}" + "\r\n" +
                            $"### METHOD TEMPLATE: \r\n" +
                            $"        bool DataTableCheck(DataTable dt) {{ }};";
            var gptAnswer = GPTEngine.CompleteQuery(textQuery, new GPTQueryOptions() { Temperature = 0.0F }, systemContext, CancellationToken).Result;
            var message = string.Format(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Message_ResponseFromLLM, gptAnswer);
            Logger.Write(LogLevel.Debug, message);

            var code = SmartCodeHelper.GetCodeFromMarkdown(gptAnswer);
            code = SmartCodeHelper.CodePreparation(code);
            code = GenerateVariableExpression(code);
            if (!string.IsNullOrWhiteSpace(code))
            {
                message = string.Format(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Message_CodeExecutable, code);
                Logger.Write(LogLevel.Debug, message);

                // Registers the table under the name the generated expression passes as its
                // argument, so this name must match nameof(DataTable) in
                // GenerateVariableExpression.
                Context.Add("DataTable", VALVINOR.Properties.LocalizedStrings.VariableScope_ScriptName, DataElementType.Simple, DataTable.GetType(), 
                    DataTable, 0, false);
                // The cast throws if the expression yields anything but a bool.
                Result = (bool)Coder.ExecuteExpression(code, Coder.DefaultNamespaces, Context, typeof(bool));
                Context.Remove("DataTable");
            }
            else
            {
                throw new Exception(Activities.ML.GPT.Actions.Properties.Resources.SmartDataTableCheck_Error_FailedToGenerateCode);
            }
        }

        // Keeps the text after the exact signature, trims it to its first balanced brace block and
        // wraps it as an immediately called Func<DataTable, bool>. For example, '{ return
        // dt.Rows.Count > 0; }' becomes 'new Func<DataTable, bool>(dt => { return dt.Rows.Count >
        // 0; })(DataTable)'. A signature spelled differently, such as with another parameter name,
        // gives empty.
        private string GenerateVariableExpression(string text)
        {
            var startSign = "DataTableCheck(DataTable dt)";
            var startSignIndex = text.IndexOf(startSign);
            if (startSignIndex == -1)
            {
                return string.Empty;
            }
            text = text.Remove(0, startSignIndex + startSign.Length).Trim();

            text = SmartCodeHelper.NormalizeBraces(text);
            if(text.StartsWith('{') && text.EndsWith('}'))
            {
                return $"new Func<DataTable, bool>(dt => {text})({nameof(DataTable)})";
            }
            // An expression-bodied reply has no braces, so NormalizeBraces leaves it whole, and
            // '=> dt.Rows.Count > 0;' becomes the body ' dt.Rows.Count > 0'.
            if(text.StartsWith("=>") && text.EndsWith(';'))//it is lambda
            {
                text = text.Substring(2).TrimEnd(';');
                return $"new Func<DataTable, bool>(dt => {text})({nameof(DataTable)})";
            }

            // Anything else, including the empty result from unbalanced braces, falls through to
            // empty and makes Execute throw.
            return string.Empty;
        }
    }
}
