/*
 * Image message view model that exposes the bytes of the message's first image content; LINQ First
 * throws if the message holds no image.
 */
using System.Linq;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using ReactiveUI.Fody.Helpers;


namespace Runner.Core.ViewModels.Messages
{
    public class ImageMessageViewModel : SimpleMessageViewModel
    {
        public ImageMessageViewModel(IMessage model)
            : base(model)
        {
            ImageBytes = (this.Message.AllContent.First(x => x is ImageContent) as ImageContent)!.FileBytes;
        }

        [Reactive]
        public byte[] ImageBytes { get; set; }
    }
}
