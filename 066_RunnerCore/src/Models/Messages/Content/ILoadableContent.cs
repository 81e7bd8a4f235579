/*
 * Content backed by a named file, exposing its bytes and a flag telling whether they are loaded.
 */
namespace Runner.Core.Models.Messages.Content;

public interface ILoadableContent
{
    string FileName { get; }
    byte[] FileBytes { get; }
    bool IsLoaded { get; }
}
