using Splat;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.Interactive
{
    /// <summary>
    /// The message box an interactive activity shows; a host registers its dialog for it as
    /// VALVINOR.Core.IMessage&lt;MessageBox&gt;.
    /// </summary>
    [LocalizableScreenName("Activities_MessageBox_ScreenName")]
    [LocalizableDescription("Activities_MessageBox_Description")]
    [LocalizablePath("Activities_ExecuteScript_Path")]
    [Image(typeof(MessageBox), "VALVINOR.BaseActivities.Icons.default.svg")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 200)]
    public class MessageBox : Activity
    {
        [LocalizableScreenName("Activities_Interactive_Title_ScreenName")]
        [LocalizableDescription("Activities_Interactive_Title_Description")]
        public string Title { get; set; }

        [LocalizableScreenName("Activities_Interactive_Text_ScreenName")]
        [LocalizableDescription("Activities_Interactive_Text_Description")]
        public string Text { get; set; }

        /// <summary>Seconds the box waits for its button; 0: the robot goes on at once.</summary>
        [LocalizableScreenName("Activities_Interactive_Timeout_ScreenName")]
        [LocalizableDescription("Activities_Interactive_Timeout_Description")]
        public int Timeout { get; set; }

        /// <summary>Shows the box through the host's dialog and returns when it is closed.</summary>
        public override void Execute(int? optionID) => Locator.Current.GetService<IMessage<MessageBox>>().Show(this);
    }

    /// <summary>
    /// The input box an interactive activity shows; a host registers its dialog for it as
    /// VALVINOR.Core.IMessage&lt;InputBox&gt;.
    /// </summary>
    [LocalizableScreenName("Activities_InputBox_ScreenName")]
    [LocalizableDescription("Activities_InputBox_Description")]
    [LocalizablePath("Activities_ExecuteScript_Path")]
    [Image(typeof(InputBox), "VALVINOR.BaseActivities.Icons.default.svg")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    [PathIndex(10, 210)]
    public class InputBox : Activity
    {
        [LocalizableScreenName("Activities_Interactive_Title_ScreenName")]
        [LocalizableDescription("Activities_Interactive_Title_Description")]
        public string Title { get; set; }

        [LocalizableScreenName("Activities_Interactive_Text_ScreenName")]
        [LocalizableDescription("Activities_Interactive_Text_Description")]
        public string Text { get; set; }

        /// <summary>Seconds the box waits for the answer before the robot goes on without one; 0: no limit.</summary>
        [LocalizableScreenName("Activities_Interactive_Timeout_ScreenName")]
        [LocalizableDescription("Activities_Interactive_Timeout_Description")]
        public int Timeout { get; set; }

        /// <summary>The answer is a file the user picks.</summary>
        [LocalizableScreenName("Activities_InputBox_IsSelectFile_ScreenName")]
        [LocalizableDescription("Activities_InputBox_IsSelectFile_Description")]
        [IsCheckBox]
        public bool IsSelectFile { get; set; }

        [LocalizableScreenName("Activities_InputBox_Answer_ScreenName")]
        [LocalizableDescription("Activities_InputBox_Answer_Description")]
        [IsOut]
        public string Answer { get; set; }

        /// <summary>Asks through the host's dialog; the dialog sets <see cref="Answer"/>.</summary>
        public override void Execute(int? optionID) => Locator.Current.GetService<IMessage<InputBox>>().Show(this);
    }
}
