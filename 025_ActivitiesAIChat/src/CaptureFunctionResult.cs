/*
 * Activity that gives a chat manager the result of a function the model selected, so the chat can
 * go on. It checks that a manager is set and that its status is not Base. It then stores the text
 * through ChatManager.CaptureFunctionResult, which sets the status to CapturedFunctionResult.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System;

namespace Activities.AIChat
{
    [LocalizableScreenName("CaptureFunctionResult_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("CaptureFunctionResult_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("CaptureFunctionResult_Representation", typeof(Properties.Resources))]
    [Image(typeof(BaseAiChatActivity), "Activities.AIChat.Icons.CaptureFunctionResult.png")]
    [PathIndex(140, 60, 50)]
    public class CaptureFunctionResult : BaseAiChatActivity
    {
        [LocalizableScreenName("CaptureFunctionResult_ChatManager_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("CaptureFunctionResult_ChatManager_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public ChatManager ChatManager { get; set; }

        [LocalizableScreenName("CaptureFunctionResult_FunctionResult_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("CaptureFunctionResult_FunctionResult_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string FunctionResult { get; set; }

        public override void Execute(int? optionID)
        {
            if (ChatManager == null)
            {
                throw new ArgumentNullException(nameof(ChatManager),Activities.AIChat.Properties.Resources.CaptureFunctionResult_ErrorMessage_ChatManagerIsNull);
            }

            // A manager in Base status is refused, and CompleteChat sets that status. After
            // ChatManager.SelectFunction the status is WaitFunctionResult, so the check passes.
            if (ChatManager.Status == Core.ChatManagerStatus.Base)
            {
                throw new ArgumentException(Activities.AIChat.Properties.Resources.CaptureFunctionResult_ErrorMessage_StatusNotBase, nameof(ChatManager.Status));
            }    

            // FunctionResult is passed on as it is, and a null or empty value is not checked here.
            ChatManager.CaptureFunctionResult(FunctionResult);
        }
    }
}
