// Stand-in for the publisher certificate that the QLicense-based licence check verifies against.
// The real certificate cannot be had, so this stand-in holds none.
namespace QLicense
{
    public static class Certificate
    {
        /// <summary>
        /// Returns the public certificate data; empty, since no certificate ships with the stand-in.
        /// </summary>
        public static byte[] GetCertificate() => Array.Empty<byte>();
    }
}
