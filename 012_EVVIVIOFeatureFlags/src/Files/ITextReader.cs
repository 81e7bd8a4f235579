using System.Text;

namespace EVVIVIO.FeatureFlags.Files;

/// <summary>
/// Represents an interface for reading text files.
/// </summary>
public interface ITextReader
{
    /// <summary>
    /// Reads all the text from the specified file.
    /// </summary>
    string ReadAllText(string filename, Encoding encoding);
}
