using Activities.PDF.Core;
using Tabula;
using Tabula.Detectors;
using Tabula.Extractors;
using iText = iTextSharp.text;
using itsp = iTextSharp.text.pdf;

namespace Activities.PDF.Core
{
    /// <summary>
    /// <para>Class that represents a PdfReader to read PDF documents.</para>
    /// <para>See: <see cref="IPdfReader" /> </para>
    /// </summary>
    public sealed class PdfReader : IPdfReader
    {
        public PdfReader()
        {
        }

        /// <summary>
        /// Bad data does not fail here. It fails on the first method called on the returned
        /// document.
        /// </summary>
        public IPdfDocument Read(byte[] data) => new PdfDocument(data);
    }
}
