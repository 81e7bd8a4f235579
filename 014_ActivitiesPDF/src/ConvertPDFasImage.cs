/*
 * Renders PDF pages into PNG files in a target folder. Execute checks the resolution and prepares
 * the output folder. It then runs StartExecuting on a thread-pool task, bounded by Timeout seconds
 * and the activity's CancellationToken. StartExecuting parses the file through the injected reader
 * and takes either the all-pages path or the single-page path, and both save through SaveImage.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.PDF
{
    [LocalizableScreenName("ConvertPDFasImage_ScreenName", typeof(Properties.Resources))]
    [LocalizableRepresentation("ConvertPDFasImage_Representation", typeof(Properties.Resources))]
    [LocalizableDescription("ConvertPDFasImage_Description", typeof(Properties.Resources))]
    [SuggestedForFileTypes("Path", ".pdf")]
    [PathIndex(90, 30)]
    public class ConvertPDFasImage : PDFBase
    {
        private readonly Core.IPdfReader _pdfReader;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// The parameterless constructor wires the real PDF reader and file system, while the other
        /// constructor accepts any implementations and rejects null ones.
        /// </summary>
        public ConvertPDFasImage() : this(new Core.PdfReader(), new FileSystem())
        {
        }
        /// <summary>
        /// Must be above zero, because Execute rejects zero or negative values before touching the
        /// file system.
        /// </summary>
        [LocalizableScreenName("ConvertPDFasImage_Dpi_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConvertPDFasImage_Dpi_Description", typeof(Properties.Resources))]
        public int Dpi { get; set; } = 72;
        [LocalizableScreenName("ConvertPDFasImage_Timeout_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConvertPDFasImage_Timeout_Description", typeof(Properties.Resources))]
        public int Timeout { get; set; } = 120;
        public ConvertPDFasImage(Core.IPdfReader pdfReader, IFileSystem fileSystem)
        {
            _pdfReader = pdfReader ?? throw new ArgumentNullException(nameof(pdfReader));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }
        [LocalizableScreenName("ConvertPDFasImage_Path_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConvertPDFasImage_Path_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.File, true)]
        public string Path { get; set; }

        [LocalizableScreenName("ConvertPDFasImage_PathTo_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConvertPDFasImage_PathTo_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.Folder, true)]
        public string PathTo { get; set; }

        /// <summary>
        /// One-based page number, where zero or any negative value converts every page.
        /// </summary>
        [LocalizableScreenName("PDF_PageIndex_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PDF_PageIndex_Description", typeof(Properties.Resources))]
        public int PageIndex { get; set; }

        public override void Execute(int? optionID)
        {
            // Negative page numbers fold to 0, the all-pages case, so StartExecuting only sees 0
            // or a positive one-based number.
            var index = PageIndex > 0 ? PageIndex : 0;
            if (Dpi <= 0) throw new ArgumentException(global::Activities.PDF.Properties.Resources.ConvertPDFasImage_Dpi_ArgumentException);

            // If PathTo names an existing file, the property is replaced by that file's folder so
            // the images land beside it, and a missing folder is created, parents included, as
            // Directory.CreateDirectory does.
            if (_fileSystem.File.Exists(PathTo)) PathTo = _fileSystem.Directory.GetParent(PathTo).FullName;
            else if (!_fileSystem.Directory.Exists(PathTo)) _fileSystem.Directory.CreateDirectory(PathTo);
            // GetAwaiter().GetResult() makes Execute synchronous and rethrows the task's own
            // exception, such as a TimeoutException once the limit passes, rather than an
            // AggregateException.
            StartActionAsync(() => StartExecuting(index), TimeSpan.FromSeconds(Timeout)).GetAwaiter().GetResult();
        }

        private void StartExecuting(int pageIndex)
        {
            var options = new Core.ImageRenderOptions
            {
                TargetDpi = Dpi
            };
            var fileBytes = _fileSystem.File.ReadAllBytes(Path);
            var document = _pdfReader.Read(fileBytes);
            // The one-based index becomes zero-based here, so PageIndex 3 renders document page 2
            // counted from 0.
            if (pageIndex == 0)
                GetImagesFromPages(options, document);
            else
                GetImageFromPage(pageIndex - 1, options, document);
        }

        private void GetImagesFromPages(Core.ImageRenderOptions options, Core.IPdfDocument document)
        {
            var images = document.ConvertPagesToImages(options);
            for (var x = 0; x < images.Length; x++)
            {
                // Page files are numbered from 1, so the first page is saved as "EVVIVIO
                // PageImage1.png".
                var filePath = _fileSystem.Path.Combine(PathTo, $"EVVIVIO PageImage{x + 1}.png");
                SaveImage(images[x], filePath);
            }
        }

        private void GetImageFromPage(int pageIndex, Core.ImageRenderOptions options, Core.IPdfDocument document)
        {
            // The name carries no page number, so every single-page run writes the same file and
            // File.Create replaces any earlier one.
            var filePath = _fileSystem.Path.Combine(PathTo, $"EVVIVIO PageImage.png");
            var image = document.ConvertPageToImages(options, pageIndex);
            SaveImage(image, filePath);
        }

        private Task StartActionAsync(Action action, TimeSpan timeout)
        {
            var task = Task.Run(action, CancellationToken);
            // A Timeout of 0 gives TimeSpan.Zero, which means no limit and waits only on
            // cancellation, while the default 120 lets the task run two minutes before WaitAsync
            // faults.
            return timeout != TimeSpan.Zero ? task.WaitAsync(timeout, CancellationToken) : task.WaitAsync(CancellationToken);
        }

        private void SaveImage(Core.IPdfImage image, string filePath)
        {
            using var stream = _fileSystem.File.Create(filePath);
            image.Save(stream, FormatImageType.png);
        }
    }
}
