/*
 * Inserts a run of pages from a second PDF into a first PDF and saves the result at a resolved
 * output path. Execute resolves that path through UnionPath. It then turns the 1-based StartIndex
 * and FirstIndex into 0-based positions and turns PageCount into an exclusive end index capped at
 * the second document's page count. Pages are copied one by one at a moving insertion point, and
 * the document is then saved. Execute overwrites StartIndex, FirstIndex and PageCount on the
 * instance while it works, so a later call starts from the adjusted values.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf;
using PdfDocument = PdfSharp.Pdf.PdfDocument;
using PdfReader = PdfSharp.Pdf.IO.PdfReader;
using Activities.PDF.Core;
using Activities.PDF.Properties;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System;

namespace Activities.PDF
{
	/// <summary>
	/// Объединяет два pdf файла в один
	/// </summary>
	[LocalizableScreenName(nameof(Resources.UnionAllPDF_ScreenName), typeof(Resources))]
	[LocalizableDescription(nameof(Resources.UnionAllPDF_Description), typeof(Resources))]
	[LocalizableRepresentation(nameof(Resources.UnionAllPDF_Representation), typeof(Resources))]
	[PathIndex(90, 60)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsLibre, PlatformCompatibilityTypes.Linux)]
    public partial class UnionAllPDF : PDFBase
	{
		#region Input

		[LocalizableScreenName(nameof(Resources.UnionAllPDF_FirstPath_ScreenName), typeof(Resources))]
		[LocalizableDescription(nameof(Resources.UnionAllPDF_FirstPath_Description), typeof(Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.pdf, true)]
        public string FirstPath { get; set; }

        /// <summary>
        /// This is a 1-based position in the first document where inserted pages begin; 0 appends
        /// them after its last page.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.UnionAllPDF_FirstIndex_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.UnionAllPDF_FirstIndex_Description), typeof(Resources))]
		public int FirstIndex { get; set; }

        [LocalizableScreenName(nameof(Resources.UnionAllPDF_SecondPath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.UnionAllPDF_SecondPath_Description), typeof(Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.pdf, true)]
        public string SecondPath { get; set; }

		[LocalizableScreenName(nameof(Resources.UnionAllPDF_StartIndex_ScreenName), typeof(Resources))]
		[LocalizableDescription(nameof(Resources.UnionAllPDF_StartIndex_Description), typeof(Resources))]
		public int StartIndex { get; set; } = 1;

		/// <summary>
		/// This is the number of pages taken from StartIndex on; zero or negative takes every page
		/// to the end.
		/// </summary>
		[LocalizableScreenName(nameof(Resources.UnionAllPDF_PageCount_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.UnionAllPDF_PageCount_Description), typeof(Resources))]
		public int PageCount { get; set; }

		#endregion Input

		#region Result

		/// <summary>
		/// This is either an output file path, used as given, or a directory in which UnionPath
		/// picks the next UnionN.pdf name.
		/// </summary>
		[LocalizableScreenName(nameof(Resources.UnionAllPDF_ResultPath_ScreenName), typeof(Resources))]
		[LocalizableDescription(nameof(Resources.UnionAllPDF_ResultPath_Description), typeof(Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.pdf, true)]
        public string ResultPath { get; set; }

        #endregion Result

        public override void Execute(int? optionID)
        {
            // The first file is opened for modifying, so that it takes and saves the pages; the
            // second in import mode, so that its pages can be inserted into the first.
            PdfDocument firstDoc = PdfReader.Open(FirstPath, PdfDocumentOpenMode.Modify);
            PdfDocument secondDoc = PdfReader.Open(SecondPath, PdfDocumentOpenMode.Import);

            // A ResultPath without an extension must name an existing directory, because UnionPath
            // enumerates its files.
            string fullPath = UnionPath(ResultPath);

            //приводим данные к виду документов pdf - всегда начинается с 1
            if (StartIndex != 0)
            {
                // StartIndex 1 and 0 both become 0, and StartIndex 3 becomes 2. A negative value
                // drops further and is rejected below.
                StartIndex -= 1;
            }

            //проверяем есть ли отрицательные значения у входных просто закрываем выполнение
            if (StartIndex < 0 || FirstIndex < 0)
            {
                throw new ArgumentException();
            }

            // 0 реагируем как отсутствие количества страниц - все страницы вставляем
            if (PageCount <= 0)
            {
                PageCount = secondDoc.Pages.Count;
            }
            else
            {
                int fullpageCount = StartIndex + PageCount;
                // From here on, PageCount is an exclusive end index. With StartIndex 3 (now 2),
                // PageCount 4 and a 10-page second document, the end is 6, so indexes 2 to 5 are
                // copied. With a 5-page document, the end is capped at 5.
                PageCount = (secondDoc.Pages.Count >= fullpageCount) ? fullpageCount : secondDoc.Pages.Count;
            }

            // 0 реагируем как отсутствие индекса страницы - вставялем предложенные страницы в конец
            if (FirstIndex == 0)
            {
                FirstIndex = firstDoc.Pages.Count;
            }
            else
            {
                FirstIndex -= 1;
            }

            //выходим с исключением для индексов
            if (firstDoc.Pages.Count < FirstIndex)
            {
                // With a 5-page first document, FirstIndex 6 becomes 5 and appends, while
                // FirstIndex 7 becomes 6 and throws.
                throw new IndexOutOfRangeException();
            }

            // If StartIndex is at or past the end index, nothing is copied and the first document
            // is saved unchanged.
            for (int i = StartIndex; i < PageCount; i++)
            {
                firstDoc.Pages.Insert(FirstIndex, secondDoc.Pages[i]);
                // Moving the insertion point keeps source order, so pages A and B inserted at
                // position 2 land at 2 and 3.
                FirstIndex++;
            }

            // проверка пути
            if (!File.Exists(fullPath))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath));
            }

            firstDoc.Save(fullPath);
        }

        /// <summary>
        /// Matches the digits between "Union" and ".pdf" anywhere in a path, case-sensitively, so
        /// both Union7.pdf and MyUnion7.pdf yield 7.
        /// </summary>
        [GeneratedRegex(@"(?<=Union)\d+(?=\.pdf)")]
        private static partial Regex GetUnionFileNameRegex();
        private string UnionPath(string path)
        {
            // Any path with an extension is taken as the output file itself and made absolute
            // against the current directory.
            if (System.IO.Path.HasExtension(path))
            {
                return new FileInfo(path).FullName;
            }

            int resultFileIndex = 0;
            var unionFilenameRegexMatches = Directory.EnumerateFiles(path)
                                                     .Select(filename => GetUnionFileNameRegex().Match(filename))
                                                     .Where(match => match.Success);

            if (unionFilenameRegexMatches.Any())
            {
                // A folder holding Union0.pdf and Union3.pdf yields 4; with no matches the index
                // stays 0. A number too large for int throws OverflowException.
                resultFileIndex = unionFilenameRegexMatches.Select(match => Convert.ToInt32(match.Value)).Max() + 1;
            }

            return System.IO.Path.Combine(path, "Union" + resultFileIndex.ToString() + ".pdf");
        }
    }
}
