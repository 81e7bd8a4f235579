/*
 * Describes an image attachment by file name and optional bytes, with Data returning the file
 * name.
 */
namespace Runner.Core.Models.Messages.Content
{
    public class ImageContent : IContent, ILoadableContent
    {
        public ImageContent(string imageFileName, byte[] imageBytes = null, bool hasParent = false, bool isLoaded = false)
        {
            FileBytes = imageBytes;
            HasParent = hasParent;
            FileName = imageFileName;
            IsLoaded = isLoaded;
        }

        /// <summary>
        /// The bytes-only form marks the image as loaded and leaves HasParent false; the file name
        /// is empty, so Data is empty too.
        /// </summary>
        public ImageContent(byte[] imageBytes)
        {
            FileBytes = imageBytes;
            IsLoaded = true;
            FileName = string.Empty;
        }

        public bool HasParent { get; }

        public ContentType ContentType => ContentType.Image;
        public string FileName { get; }
        public byte[] FileBytes { get; }
        public bool IsLoaded { get; }
        public string Data => FileName;
    }
}
