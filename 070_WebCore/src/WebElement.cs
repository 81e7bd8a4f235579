using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading;

namespace Web.Core
{
    /// <summary>
    /// An element of a page in a <see cref="WebBrowser"/>.
    /// </summary>
    [DataContract]
    public abstract class WebElement
    {
        public abstract void Click(int timeout_ms = 10000, CancellationToken ct = default);

        public abstract void DoubleClick(int timeout_ms = 10000, CancellationToken ct = default);

        public abstract void Highlight(int duration_ms);

        public abstract string GetText();

        /// <summary>
        /// The element's innerText property.
        /// </summary>
        public virtual string GetInnerText() => GetProperty("innerText");

        public abstract string GetProperty(string propertyName);

        public abstract void SendKeys(string text);

        public abstract void SelectOption();

        public abstract List<WebElement> GetChildElements();

        public abstract List<WebElement> All();

        public abstract Rectangle GetAbsolutePosition(int timeout_ms);

        public abstract string MemberCall(string customFunction);
    }
}
