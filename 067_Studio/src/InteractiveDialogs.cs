// The Studio's dialogs for the interactive activities' MessageBox and InputBox (Activities.Interactive, in
// 060_VALVINOR); App registers them as VALVINOR.Core.IMessage<T> for the robots it runs (as 058's agent does).
namespace Interactive.WPF
{
	using VALVINOR.Core;

	/// <summary>The Studio's WPF message box for interactive activities.</summary>
	public class MessageBox : IMessage<Activities.Interactive.MessageBox>
	{
	}

	/// <summary>The Studio's WPF input box for interactive activities.</summary>
	public class InputBox : IMessage<Activities.Interactive.InputBox>
	{
	}
}
