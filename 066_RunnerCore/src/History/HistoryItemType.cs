/*
 * Kinds of history entries, ranging from plain text to links and images.
 */
namespace Runner.Core.History
{
    public enum HistoryItemType 
    {
        Text, ImagePath, FilePath, Link, ErrorText, CollapseLink, ExpandLink , Unknown, Hyperlink, StylizedText, Image
    }
}
