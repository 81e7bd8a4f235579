/*
 * Parses the content.xml entry of a zip file into an XDocument once, when the object is built.
 * Reads and writes then go to that in-memory copy through WriterDocumentManager helpers, which
 * share a namespace manager built from the same document. The disk is only touched again by
 * SaveDocument, which reopens the file and replaces content.xml with the current XML, leaving the
 * other zip entries untouched.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.IO.Compression;
using System.Data;
using System.IO.Abstractions;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Activities.OpenOffice.Writer.Managers;
using Activities.OpenOffice.Writer.Properties;
using System.Diagnostics.CodeAnalysis;

namespace Activities.OpenOffice.Writer.Types
{
    [SuppressMessage("CodeSmell", "S1450:Private fields only used as local variables in methods should become local variables", Justification = "<Pending>")]
    [DataContract]
    public class WriterDocument : IWriterDocument
    {
        protected readonly XDocument _document;
        private readonly string _filePath;
        private readonly XmlNamespaceManager _namespaceManager;
        private readonly IFileSystem _fileSystem;

        public WriterDocument(IFileSystem fileSystem, string filePath)
        {
            ArgumentNullException.ThrowIfNull(fileSystem);

            _fileSystem = fileSystem;
            _filePath = filePath;

            // The stream is disposed when the constructor ends, and only the parsed XML is kept.
            using var fileStream = OpenFile();

            _document = GetContentXml(fileStream);
            // The namespace manager is derived from the loaded document, so it must be built after
            // GetContentXml.
            _namespaceManager = WriterDocumentManager.InitializeXmlNamespaceManager(_document);
        }

        public string ReadAllText() => WriterDocumentManager.GetAllText(WriterDocumentManager.GetParagraphNodes(_document, _namespaceManager));

        public void OverwriteAllText(string text) => WriterDocumentManager.OverwriteAllParagraphs(_document, _namespaceManager, text);

        public List<DataTable> GetAllDataTables() => WriterDocumentManager.GetDataTables(_document, _namespaceManager);

        public void WriteDataTables(IEnumerable<DataTable> tables) => WriterDocumentManager.WriteDataTablesToXml(_document, _namespaceManager, tables);

        public void SaveDocument()
        {
            using var fileStream = OpenFile();
            using ZipArchive archive = new(fileStream, ZipArchiveMode.Update);

            var entry = archive.GetEntry("content.xml");
            // The old entry is removed first because CreateEntry would otherwise add a second
            // entry with the same name.
            entry?.Delete();

            // The usings dispose in reverse order: the entry stream, then the archive, which
            // writes the updated zip, then the file stream.
            using var contentStream = archive.CreateEntry("content.xml").Open();

            _document.Save(contentStream);
        }

        /// <summary>
        /// FileMode.Open requires an existing file and throws when it is missing.
        /// </summary>
        private FileSystemStream OpenFile() => _fileSystem.File.Open(_filePath, FileMode.Open);

        private XDocument GetContentXml(Stream fileStream)
        {
            try
            {
                using var archive = new ZipArchive(fileStream);
                // This exception is caught by the general handler below and rethrown with the
                // file-exception message.
                var entry = archive.GetEntry("content.xml") ?? throw new InvalidOperationException(Resources.GetContentXml_EntryException);
                using var contentStream = entry.Open();

                return XDocument.Load(contentStream);
            }
            catch (InvalidDataException e)
            {
                throw new InvalidOperationException(Resources.GetContentXml_InvalidData, e);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(Resources.GetContentXml_FileException, e);
            }
        }
    }
}
