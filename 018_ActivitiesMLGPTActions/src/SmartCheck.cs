/*
 * Asks the GPT engine to turn a user's condition into a C# boolean expression over the workflow's
 * variables, then evaluates it and stores the outcome in Result. Execute builds a prompt from the
 * variables in Context and sends it at temperature zero. The answer goes through SmartCodeHelper's
 * markdown extraction and cleanup before GenerateVariableExpression cuts out the right-hand side
 * of the assignment. Any step that yields no code ends in an exception rather than a default
 * Result.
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
    [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Representation), typeof(Properties.Resources))]
    [PathIndex(new[] { 140, 40, 60 })]
    public class SmartCheck : BaseGPTActivityWithEngine
    {
        [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Condition_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Condition_Description), typeof(Properties.Resources))]
        [IsRequired(true)]
        public string Condition { get; set; }

        [LocalizableScreenName(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Result_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Result_Description), typeof(Properties.Resources))]
        [IsOut(true, false)]
        public bool Result { get; set; }

        public override void Execute(int? optionID)
        {
            // The system prompt lists every Context variable with its type and members, so the
            // generated expression can refer to them by name.
            var systemContext = SmartCodeHelper.GetSystemContext(Context);
            // The prompt ends with a partial assignment to resultOfUserCondition, and
            // GenerateVariableExpression later searches the answer for that exact name, so the two
            // must stay in step.
            var textQuery = $"### USER CONDITION: {Condition}" + "\r\n" +
                            $"### RESULT: \r\n" +
                            $"    bool resultOfUserCondition = ...";
            // .Result blocks until the engine returns, and temperature 0 asks for the most
            // deterministic answer.
            var gptAnswer = GPTEngine.CompleteQuery(textQuery, new GPTQueryOptions() { Temperature = 0.0F }, systemContext, CancellationToken).Result;
            var message = string.Format(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Message_ResponseFromLLM, gptAnswer);
            Logger.Write(LogLevel.Debug, message);

            var code = SmartCodeHelper.GetCodeFromMarkdown(gptAnswer);
            code = SmartCodeHelper.CodePreparation(code);
            // Empty here means there was no fenced C# block or no resultOfUserCondition in it; an
            // empty string stays empty through each of these steps.
            code = GenerateVariableExpression(code);
            if (!string.IsNullOrWhiteSpace(code))
            {
                message = string.Format(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Message_CodeExecutable, code);
                Logger.Write(LogLevel.Debug, message);

                // The expression runs against the live Context, so names in it bind to workflow
                // variables; the unboxing cast throws if the value is not a bool.
                Result = (bool)Coder.ExecuteExpression(code, Coder.DefaultNamespaces, Context, true.GetType());
            }
            else
            {
                throw new Exception(Activities.ML.GPT.Actions.Properties.Resources.SmartCheck_Error_FailedToGenerateCode);
            }
        }

        // Keeps only the text after the first resultOfUserCondition and trims spaces, tabs, line
        // breaks, '=' and ';' from both ends. For example, 'bool resultOfUserCondition = x > 5;'
        // gives 'x > 5'.
        private string GenerateVariableExpression(string text)
        {
            var startSign = "resultOfUserCondition";
            var startSignIndex = text.IndexOf(startSign);
            if (startSignIndex == -1)
            {
                return string.Empty;
            }

            char[] trimChars = { ' ', ';', '=', '\t', '\r', '\n' };
            return text.Remove(0, startSignIndex + startSign.Length).Trim(trimChars);
        }
    }
}
