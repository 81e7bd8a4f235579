using System.Text;

namespace EVVIVIO.FeatureFlags.Files;

/// <summary>
/// Represents a file system implementation that reads all text from a file.
/// </summary>
public sealed class FileTextReader : ITextReader
{
    /// <summary>
    /// Reads all text from the specified file.
    /// </summary>
    /// <param name="filename">The name of the file to read from.</param>
    /// <param name="encoding">The encoding of the file.</param>
    /// <returns>The text read from the file.</returns>
    public string ReadAllText(string filename, Encoding encoding) => File.Exists(filename) ? File.ReadAllText(filename, encoding) : string.Empty;
}
