namespace Activities.Interactive
{
    /// <summary>
    /// The message box an interactive activity shows; a host registers its dialog for it as
    /// VALVINOR.Core.IMessage&lt;MessageBox&gt;.
    /// </summary>
    public class MessageBox
    {
    }

    /// <summary>
    /// The input box an interactive activity shows; a host registers its dialog for it as
    /// VALVINOR.Core.IMessage&lt;InputBox&gt;.
    /// </summary>
    public class InputBox
    {
    }
}
