// Stands in for Word's Application, Documents, Document, Section and HeaderFooter COM objects: a
// document is its .docx file opened with DocumentFormat.OpenXml in memory and written to disk by
// SaveAs/SaveAs2. Saving as .docx/.docm/.dotx/.dotm or plain text works; the other formats (doc,
// rtf, html, pdf, xps, odt...) need Word itself and throw COMException.
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsAll = -1, wdAlertsMessageBox = -2, wdAlertsNone = 0 }

    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }

    public class Application
    {
        public Application() => Documents = new Documents(this);

        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; } = WdAlertLevel.wdAlertsAll;
        public Documents Documents { get; }

        /// <summary> The document opened last. </summary>
        public Document ActiveDocument => Documents.Count > 0 ? Documents[Documents.Count]
            : throw new COMException("This command is not available because no document is open.", unchecked((int)0x800A1098));

        /// <summary> Starts at the beginning of an opened document's body; Cell.Select moves it to a cell. </summary>
        public Range Selection { get; internal set; }

        public void Quit()
        {
            while (Documents.Count > 0)
                Documents[1].Close(false);
        }
    }

    public class ApplicationClass : Application { }

    /// <summary> The 1-based collections of the Word object model. </summary>
    public abstract class WordCollection<T> : IEnumerable
    {
        internal abstract IList<T> Items { get; }
        public int Count => Items.Count;
        public T this[int index] => Items[index - 1];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Documents : WordCollection<Document>
    {
        private readonly Application _application;
        private readonly List<Document> _documents = new();
        internal Documents(Application application) => _application = application;
        internal override IList<Document> Items => _documents;

        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null) =>
            OpenNoRepairDialog(FileName, ConfirmConversions, ReadOnly);

        public Document OpenNoRepairDialog(object FileName, object ConfirmConversions = null, object ReadOnly = null, object AddToRecentFiles = null,
            object PasswordDocument = null, object PasswordTemplate = null, object Revert = null, object WritePasswordDocument = null,
            object WritePasswordTemplate = null, object Format = null, object Encoding = null, object Visible = null, object OpenAndRepair = null,
            object DocumentDirection = null, object NoEncodingDialog = null, object XMLTransform = null)
        {
            var path = Path.GetFullPath(FileName.ToString());
            if (!File.Exists(path))
                throw new COMException($"Sorry, we couldn't find your file. Was it moved, renamed, or deleted?\n({path})", unchecked((int)0x800A1436));
            var document = new Document(_application, path);
            _documents.Add(document);
            _application.Selection = document.Content;
            return document;
        }

        internal void Remove(Document document) => _documents.Remove(document);
    }

    public class Document
    {
        private readonly MemoryStream _stream = new();
        private readonly string _path;

        internal Document(Application application, string path)
        {
            Application = application;
            _path = path;
            using (var file = File.OpenRead(path))
                file.CopyTo(_stream);
            if (_stream.Length == 0)
            {
                // Word opens an empty file as a new blank document.
                Package = WordprocessingDocument.Create(_stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
                Package.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph()));
            }
            else
            {
                Package = WordprocessingDocument.Open(_stream, true);
            }
        }

        internal WordprocessingDocument Package { get; }
        internal W.Body Body => Package.MainDocumentPart.Document.Body;

        public Application Application { get; }
        public Range Content => new(this, Body);
        public Words Words => new(this);
        public Paragraphs Paragraphs => new(this, Body);
        public Tables Tables => new(this, Body.Descendants<W.Table>().Where(t => !t.Ancestors<W.Table>().Any()));
        public IEnumerable<Section> Sections => Body.Descendants<W.SectionProperties>().Select(s => new Section(this, s)).ToList();

        public void SaveAs(object FileName = null, object FileFormat = null) => SaveAs2(FileName, FileFormat);

        /// <summary>
        /// FileFormat is a WdSaveFormat number; without one the document keeps its type. A name
        /// without an extension gets the format's extension, as Word does.
        /// </summary>
        public void SaveAs2(object FileName = null, object FileFormat = null)
        {
            var path = Path.GetFullPath(FileName?.ToString() ?? _path);
            int? format = FileFormat is null or Missing ? null : Convert.ToInt32(FileFormat);
            var (extension, type) = format switch
            {
                null => (".docx", Package.DocumentType),
                12 or 16 => (".docx", DocumentFormat.OpenXml.WordprocessingDocumentType.Document),
                13 => (".docm", DocumentFormat.OpenXml.WordprocessingDocumentType.MacroEnabledDocument),
                14 => (".dotx", DocumentFormat.OpenXml.WordprocessingDocumentType.Template),
                15 => (".dotm", DocumentFormat.OpenXml.WordprocessingDocumentType.MacroEnabledTemplate),
                2 or 3 or 4 or 5 or 7 => (".txt", (DocumentFormat.OpenXml.WordprocessingDocumentType?)null),
                _ => throw new COMException($"Saving in the format {format} needs Microsoft Word.", unchecked((int)0x800A1066)),
            };
            if (Path.GetExtension(path).Length == 0)
                path += extension;

            if (type is null)
            {
                var lines = Body.Descendants<W.Paragraph>().Select(Range.TextOf);
                File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", format == 7 ? Encoding.Unicode : Encoding.UTF8);
                return;
            }

            using var copy = Package.Clone(path, true);
            if (copy.DocumentType != type)
                copy.ChangeDocumentType(type.Value);
        }

        /// <summary> Changes not saved with SaveAs/SaveAs2 are dropped. </summary>
        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            Package.Dispose();
            Application.Documents.Remove(this);
        }
    }

    public class Words
    {
        internal Words(Document document) => Last = new Range(document, document.Body);

        /// <summary> Text inserted after the last word goes to the end of the last paragraph. </summary>
        public Range Last { get; }
    }

    public class Paragraphs : WordCollection<Paragraph>
    {
        private readonly List<Paragraph> _paragraphs;
        internal Paragraphs(Document document, DocumentFormat.OpenXml.OpenXmlElement scope) =>
            _paragraphs = scope.Descendants<W.Paragraph>().Select(p => new Paragraph(document, p)).ToList();
        internal override IList<Paragraph> Items => _paragraphs;
    }

    public class Paragraph
    {
        internal Paragraph(Document document, W.Paragraph paragraph) => Range = new Range(document, paragraph);
        public Range Range { get; }
    }

    public class Section
    {
        private readonly Document _document;
        private readonly W.SectionProperties _properties;

        internal Section(Document document, W.SectionProperties properties)
        {
            _document = document;
            _properties = properties;
        }

        public IEnumerable<HeaderFooter> Headers => _properties.Elements<W.HeaderReference>()
            .Select(r => new HeaderFooter(_document, ((HeaderPart)_document.Package.MainDocumentPart.GetPartById(r.Id)).Header)).ToList();

        public IEnumerable<HeaderFooter> Footers => _properties.Elements<W.FooterReference>()
            .Select(r => new HeaderFooter(_document, ((FooterPart)_document.Package.MainDocumentPart.GetPartById(r.Id)).Footer)).ToList();
    }

    public class HeaderFooter
    {
        internal HeaderFooter(Document document, DocumentFormat.OpenXml.OpenXmlElement root) => Range = new Range(document, root);
        public Range Range { get; }
    }
}
