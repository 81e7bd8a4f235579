/*
 * Kinds of message content, from text and images to files, links and windows.
 */
namespace Runner.Core.Models.Messages.Content
{
    public enum ContentType
    {
        Text, Image, ErrorText, Unknown, ExpandableContentContainer, File, Link, StylizedText, Hyperlink, OpenWindow
    }
}
