using System;
using System.Runtime.Serialization;

using Web.Core.Properties;

namespace Web.Core
{
    /// <summary>
    /// An exception to throw when a url of the browser is invalid.
    /// </summary>
    [Serializable]
    public class AttachToTabUrlException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="AttachToTabUrlException"/> class.
        /// </summary>
        public AttachToTabUrlException()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="AttachToTabUrlException"/> class.
        /// </summary>
        /// <param name="browserName">Browser where this tab should be found.</param>
        /// <param name="url">Tab url to find.</param>
        public AttachToTabUrlException(string browserName, string url)
            : base(FormatMessage(browserName, url))
        {
            // Kept in properties as well as the message so that handlers can read the browser and
            // address without parsing localized text.
            BrowserName = browserName;
            Url = url;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="AttachToTabUrlException"/> class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Information about source or destination.</param>
        protected AttachToTabUrlException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // These keys must match the names written in GetObjectData; a mismatch makes GetString
            // throw when the exception is deserialized.
            BrowserName = info.GetString("BrowserName");
            Url = info.GetString("Url");
        }

        /// <summary>
        /// Browser where the tab should be found.
        /// </summary>
        public string BrowserName { get; }

        /// <summary>
        /// Tab url to find.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// Populates a <see cref="SerializationInfo"/> object with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> object to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call must run first so that the message, inner exception and stack trace
            // are saved along with the two extra values.
            base.GetObjectData(info, context);
            info.AddValue("BrowserName", BrowserName, typeof(string));
            info.AddValue("Url", Url, typeof(string));
        }

        /// <summary>
        /// The resource string gets the browser name as argument 0 and the url as argument 1; its
        /// placeholders must follow that order.
        /// </summary>
        private static string FormatMessage(string browserName, string url) =>
            string.Format(Resources.Error_TabUrlNotFound, browserName, url);
    }
}
