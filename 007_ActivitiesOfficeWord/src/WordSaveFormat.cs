/*
 * Lists the formats WordService can save to. The value is passed straight to Word's SaveAs2, so
 * each member's implicit number (0 for the first, counting up) is what Word gets. Reordering or
 * inserting members changes the saved format.
 */
#pragma warning disable CA1712 // Do not prefix enum values with type name
namespace Activities.Office.Word;

public enum WordSaveFormat
{
    Document97_2003,
    Template97_2003,
    Text,
    TextWithLineBreaks,
    DOSText,
    DOSTextWithLineBreaks,
    RTF,
    UnicodeText,
    HTML,
    WebArchive,
    FilteredHTML,
    XML,
    XMLDocument,
    XMLDocumentMacroEnabled,
    XMLTemplate,
    XMLTemplateMacroEnabled,
    DocumentDefault,
    PDF,
    XPS,
    FlatXML,
    FlatXMLMacroEnabled,
    FlatXMLTemplate,
    FlatXMLTemplateMacroEnabled,
    OpenDocumentText
}
#pragma warning restore CA1712 // Do not prefix enum values with type name
