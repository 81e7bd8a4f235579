/*
 * Activity that can hold child activities and unpacks a function call chosen by the model into
 * outputs those children can use. It reads BranchData, which must be a
 * SelectedFunctionWithArguments carrying a named function. It then copies the function, its name
 * and its argument dictionary into three output properties.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using EVVIVIO.GPT.Engine.Core.Models.Functions;
using System;
using System.Collections.Generic;

namespace Activities.AIChat
{
    [LocalizableScreenName("OnFunctionCall_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("OnFunctionCall_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("OnFunctionCall_Representation", typeof(Properties.Resources))]
    [Image(typeof(BaseAiChatActivity), "Activities.AIChat.Icons.OnFunctionCall.png")]
    [CanHasChilds(true)]
    [NotForUser(true)]
    public class OnFunctionCall : BaseAiChatActivity
    {
        [LocalizableScreenName("OnFunctionCall_Function_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("OnFunctionCall_Function_Description", typeof(Properties.Resources))]
        [IsOut(true, true)]
        public Function Function { get; set; }

        [LocalizableScreenName("OnFunctionCall_FunctionName_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("OnFunctionCall_FunctionName_Description", typeof(Properties.Resources))]
        [IsOut(true, true)]
        public string FunctionName { get; set; }

        [LocalizableScreenName("OnFunctionCall_Arguments_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("OnFunctionCall_Arguments_Description", typeof(Properties.Resources))]
        [IsOut(true, true)]
        public Dictionary<string, string> Arguments { get; set; }

        public override void Execute(int? optionID)
        {
            // A BranchData of another type, a null SelectedFunction or an empty name all throw the
            // same general Exception. A name of only whitespace passes, because only IsNullOrEmpty
            // is checked.
            if (BranchData is not SelectedFunctionWithArguments dataFromChatManager ||
                dataFromChatManager.SelectedFunction == null ||
                string.IsNullOrEmpty(dataFromChatManager.SelectedFunction.Name))
            {
                throw new Exception(Activities.AIChat.Properties.Resources.OnFunctionCall_ErrorMessage_ErrorDataFromManager);
            }

            Function = dataFromChatManager.SelectedFunction;
            FunctionName = dataFromChatManager.SelectedFunction.Name;
            // Null arguments become an empty dictionary, so children can enumerate Arguments
            // without checking for null.
            Arguments = dataFromChatManager.Arguments ?? new Dictionary<string, string>();
        }
    }
}
