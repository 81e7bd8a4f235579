using System.Text;

namespace VALVINOR.Helper
{
    /// <summary>
    /// Legacy code page encodings; reading any member registers the code pages provider first.
    /// </summary>
    public static class CodePageEncodings
    {
        static CodePageEncodings()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            CP866 = Encoding.GetEncoding(866);
        }

        /// <summary>
        /// DOS Cyrillic, the encoding of entry names in zip archives made on Russian Windows.
        /// </summary>
        public static Encoding CP866 { get; }
    }
}
