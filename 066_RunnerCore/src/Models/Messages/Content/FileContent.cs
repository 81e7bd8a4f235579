/*
 * Describes a file attachment by name, with optional bytes, and Data returns the name. IsLoaded is
 * whatever the caller passes; nothing checks it against whether FileBytes is null.
 */
namespace Runner.Core.Models.Messages.Content
{
    public class FileContent : IContent, ILoadableContent
    {
        public FileContent(string fileName, byte[] fileBytes = null, bool hasParent = false, bool isLoaded = false)
        {
            FileName = fileName;
            HasParent = hasParent;
            FileBytes = fileBytes;
            IsLoaded = isLoaded;
        }

        public ContentType ContentType => ContentType.File;
        public string FileName { get; }
        public bool HasParent { get; }
        public byte[] FileBytes { get; }
        public bool IsLoaded { get; }
        public string Data => FileName;
    }
}
