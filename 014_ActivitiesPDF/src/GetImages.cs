/*
 * Extracts the images embedded in a PDF and writes each one to a file in a target folder. Execute
 * reads the file through the injected reader and prepares the output folder. It then takes images
 * from every page or from one page and saves each in the format chosen by FormatOutPut.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.PDF
{
    [LocalizableScreenName("GetImages_ScreenName", typeof(Properties.Resources))]
    [LocalizableRepresentation("GetImages_Representation", typeof(Properties.Resources))]
    [LocalizableDescription("GetImages_Description", typeof(Properties.Resources))]
    [SuggestedForFileTypes("PDFPath", ".pdf")]
    [PathIndex(90, 20)]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class GetImages : PDFBase
    {
        private readonly Core.IPdfReader _pdfReader;
        private readonly IFileSystem _fileSystem;
        public GetImages() : this(new Core.PdfReader(), new FileSystem())
        {
        }

        public GetImages(Core.IPdfReader pdfReader, IFileSystem fileSystem)
        {
            _pdfReader = pdfReader ?? throw new ArgumentNullException(nameof(pdfReader));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        [LocalizableScreenName("GetImages_PDFPath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetImages_PDFPath_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.File, true)]
        public string PDFPath { get; set; }

        [LocalizableScreenName("GetImages_PathTo_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetImages_PathTo_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.Folder, true)]
        public string PathTo { get; set; }

        /// <summary>
        /// One-based page number, where zero or a negative value takes images from all pages.
        /// </summary>
        [LocalizableScreenName("PDF_PageIndex_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PDF_PageIndex_Description", typeof(Properties.Resources))]
        public int PageIndex { get; set; }

        public override void Execute(int? optionID)
        {
            var index = PageIndex > 0 ? PageIndex : 0;
            // The PDF is read before the output folder is resolved or created, so a bad input path
            // fails without creating a folder.
            var fileBytes = _fileSystem.File.ReadAllBytes(PDFPath);
            var document = _pdfReader.Read(fileBytes);

            // An existing file given as PathTo is swapped for its parent folder, and a missing
            // folder is created.
            if (_fileSystem.File.Exists(PathTo)) PathTo = _fileSystem.Directory.GetParent(PathTo).FullName;
            else if (!_fileSystem.Directory.Exists(PathTo)) _fileSystem.Directory.CreateDirectory(PathTo);
            // The one-based index becomes zero-based, so PageIndex 2 asks the document for page 1
            // counted from 0.
            var images = index == 0 ? document.GetImages() : document.GetImages(index - 1);
            for (int x = 0; x < images.Length; x++)
            {
                // Each image is disposed at the end of its iteration, after it has been saved, and
                // images[x] refers to this same object.
                using var img = images[x];
                // The format value doubles as the file extension. With the default this gives
                // "EvvivioImage1.jpeg".
                var filePath = _fileSystem.Path.Combine(PathTo, $"EvvivioImage{x + 1}.{FormatOutPut}");
                // Files are numbered from 1 in the order the reader returns the images, and
                // File.Create replaces an existing file of the same name.
                using var stream = _fileSystem.File.Create(filePath);
                images[x].Save(stream, FormatOutPut);
            }
        }
        [LocalizableScreenName("GetImages_FormatOutPut_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetImages_FormatOutPut_Description", typeof(Properties.Resources))]
        public FormatImageType FormatOutPut { get; set; } = FormatImageType.jpeg;
    }
}
