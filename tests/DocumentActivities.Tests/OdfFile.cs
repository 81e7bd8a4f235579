using System.IO.Compression;

namespace DocumentActivities.Tests;

/// <summary>Writes a minimal ODF package (mimetype + content.xml) for the Writer and Calc tests.</summary>
internal static class OdfFile
{
    public const string Namespaces =
        "xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" " +
        "xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\" " +
        "xmlns:table=\"urn:oasis:names:tc:opendocument:xmlns:table:1.0\"";

    public static string Create(string extension, string mimeType, string body)
    {
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
        using var archive = ZipFile.Open(path, ZipArchiveMode.Create);
        using (var writer = new StreamWriter(archive.CreateEntry("mimetype", CompressionLevel.NoCompression).Open()))
            writer.Write(mimeType);
        using (var writer = new StreamWriter(archive.CreateEntry("content.xml").Open()))
            writer.Write($"<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-content {Namespaces} office:version=\"1.2\"><office:body>{body}</office:body></office:document-content>");
        return path;
    }
}
