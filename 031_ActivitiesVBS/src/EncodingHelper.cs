namespace Activities.VBS;
using System.Text;
using System.IO;

/// <summary>
/// EncodingHelper provides functionality for working with text encodings.
/// </summary>
public static class EncodingHelper
{
    /// <summary>
    /// GetFileEncoding returns the encoding of the file's data.
    /// </summary>
    /// <param name="fileName">
    /// Path to the file.
    /// </param>
    /// <returns>
    /// The detected encoding.
    /// </returns>
    public static Encoding GetFileEncoding(string fileName)
    {
        try
        {
            // Passing true enables byte order mark detection; without a BOM the reader falls back
            // to Encoding.Default.
            using (StreamReader streamReader = new(fileName, Encoding.Default, true))
            {
                // Peek forces the first read, since CurrentEncoding only reflects BOM detection
                // after data has been read.
                streamReader.Peek();
                return streamReader.CurrentEncoding;
            }
        }
        catch (IOException)
        {
            // IO failures such as a missing file propagate to the caller; any other error yields
            // the default encoding.
            throw;
        }
        catch
        {
            return Encoding.Default;
        }
    }
}
