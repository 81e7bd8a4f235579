/*
 * Chooses chat-bubble layout by sender: Runner messages align right, RunnerComment messages are
 * centred, and all others align left.
 */
using Avalonia.Layout;
using Avalonia.Media;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Converters;

internal class MessagePlacementConverter
{
    internal static HorizontalAlignment GetMessagePlacemnet(MessageSenderType sender)
    {
        return sender switch
        {
            MessageSenderType.Runner => HorizontalAlignment.Right,
            MessageSenderType.RunnerComment => HorizontalAlignment.Center,
            _ => HorizontalAlignment.Left
        };
    }
    
    /// <summary>
    /// A scale of -1 mirrors Runner bubbles horizontally, 0 collapses RunnerComment bubbles to zero
    /// width, and 1 leaves others unchanged.
    /// </summary>
    internal static ScaleTransform GetScaleX(MessageSenderType sender)
    {
        var scaleX = sender switch
        {
            MessageSenderType.Runner => -1,
            MessageSenderType.RunnerComment => 0,
            _ => 1
        };
        
        return new ScaleTransform(scaleX, 1);
    }
}
