/*
 * Activity that describes one function the model may call and appends it to a list, so several
 * instances can be chained to build a function list like the one ChatManager.SelectFunction takes.
 * It checks the name and turns each ArgumentItem in Arguments into a FunctionArgument. It then
 * builds a Function with the script path and outputs both that Function and a new list of
 * InputFunctions followed by it.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using EVVIVIO.GPT.Engine.Core.Models.Chat;
using EVVIVIO.GPT.Engine.Core.Models.Functions;
using System;
using System.Collections.Generic;

namespace Activities.AIChat
{
    [LocalizableScreenName("DefineAIChatFunction_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("DefineAIChatFunction_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("DefineAIChatFunction_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 60, 30)]
    public class DefineAIChatFunction : BaseAiChatActivity
    {
        [LocalizableScreenName("DefineAIChatFunction_FunctionName_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DefineAIChatFunction_FunctionName_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string FunctionName { get; set; }

        [LocalizableScreenName("DefineAIChatFunction_FunctionDescription_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DefineAIChatFunction_FunctionDescription_Description", typeof(Properties.Resources))]
        public string FunctionDescription { get; set; }

        /// <summary>
        /// Stored on the Function as ScriptPath, and a null path becomes an empty string.
        /// </summary>
        [LocalizableScreenName("DefineAIChatFunction_FilePath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DefineAIChatFunction_FilePath_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(FileType.File, true)]
        public string FilePath { get; set; }

        [LocalizableScreenName("DefineAIChatFunction_Arguments_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DefineAIChatFunction_Arguments_Description", typeof(Properties.Resources))]
        public ExpressionArguments Arguments { get; set; }

        /// <summary>
        /// Takes the OutputFunctions of an earlier DefineAIChatFunction so that definitions can be
        /// chained.
        /// </summary>
        [LocalizableScreenName("DefineAIChatFunction_InputFunctions_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DefineAIChatFunction_InputFunctions_Description", typeof(Properties.Resources))]
        public IEnumerable<EVVIVIO.GPT.Engine.Core.Models.Functions.Function> InputFunctions { get; set; }

        [LocalizableScreenName("DefineAIChatFunction_OutputFunction_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DefineAIChatFunction_OutputFunction_Description", typeof(Properties.Resources))]
        [IsOut(true, false)]
        public EVVIVIO.GPT.Engine.Core.Models.Functions.Function OutputFunction { get; set; }

        [LocalizableScreenName("DefineAIChatFunction_OutputFunctions_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DefineAIChatFunction_OutputFunctions_Description", typeof(Properties.Resources))]
        [IsOut(true, false)]
        public List<EVVIVIO.GPT.Engine.Core.Models.Functions.Function> OutputFunctions { get; set; }

        public override void Execute(int? optionID)
        {
            // A null, empty or whitespace-only name stops the activity with a PropertyException
            // naming FunctionName.
            if (string.IsNullOrWhiteSpace(FunctionName))
            {
                throw new PropertyException(nameof(FunctionName), Activities.AIChat.Properties.Resources.DefineAIChatFunction_Message_FunctionNameIsEmpty);
            }

            // The list starts empty rather than null, so the Function has an argument list even
            // when Arguments is unset.
            List<FunctionArgument> functionArguments = new List<FunctionArgument>();

            if (Arguments != null)
            {
                // ArgumentName becomes Name, while Type, Description and IsRequired are copied
                // unchanged, in the order the items are enumerated.
                foreach (ArgumentItem argumentItem in Arguments)
                {
                    functionArguments.Add(new FunctionArgument()
                    {
                        Name = argumentItem.ArgumentName,
                        Type = argumentItem.Type,
                        Description = argumentItem.Description,
                        IsRequired = argumentItem.IsRequired
                    });
                }
            }

            // FunctionDescription falls back to an empty string. Name is already known to be
            // non-blank at this point.
            OutputFunction = new Function()
            {
                Name = FunctionName,
                Description = FunctionDescription ?? string.Empty,
                Arguments = functionArguments,
                ScriptPath = FilePath ?? string.Empty
            };

            // A new list is built instead of adding to InputFunctions, so the input sequence is
            // left unchanged. For example, with two input functions OutputFunctions ends up
            // holding three.
            OutputFunctions = InputFunctions == null ? new List<Function>() : new List<Function>(InputFunctions);

            // Names are not compared, so a function whose name is already in the list is appended
            // again.
            OutputFunctions.Add(OutputFunction);
        }
    }
}
