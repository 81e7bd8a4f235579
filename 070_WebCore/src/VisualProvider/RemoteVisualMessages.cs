using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CitrixVisualProvider;
using VALVINOR.Enums;
using VALVINOR.Remote.Commands;

namespace VisualProvider.Remote
{
    /// <summary>
    /// One element an XPath finds in the remote session, addressed as the n-th match of that XPath.
    /// </summary>
    public sealed class RemoteVisualElement
    {
        private readonly Func<RemoteVisualElement, TimeSpan, Task> _highlight;

        internal RemoteVisualElement(string xpath, int index, Func<RemoteVisualElement, TimeSpan, Task> highlight)
        {
            XPath = xpath;
            Index = index;
            _highlight = highlight;
        }

        public string XPath { get; }

        public int Index { get; }

        /// <summary>
        /// Asks the session to highlight the element; returns once the session has started it.
        /// </summary>
        public void Highlight(TimeSpan duration) => _highlight(this, duration).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Asks the session to let the user pick an element with the named provider.
    /// </summary>
    [DataContract]
    public sealed class SelectElementRequest : RemoteMessage
    {
        [DataMember]
        public string ProviderType { get; set; }

        [DataMember]
        public ElementSelectorOptions Options { get; set; }
    }

    /// <summary>
    /// The picked element, null when the pick ended without one.
    /// </summary>
    [DataContract]
    public sealed class SelectElementResponse : RemoteMessage
    {
        [DataMember]
        public CitrixVisualElementData Data { get; set; }
    }

    [DataContract]
    public sealed class FindElementsRequest : RemoteMessage
    {
        [DataMember]
        public string ProviderType { get; set; }

        [DataMember]
        public string XPath { get; set; }
    }

    /// <summary>
    /// How many elements the XPath found.
    /// </summary>
    [DataContract]
    public sealed class FindElementsResponse : RemoteMessage
    {
        [DataMember]
        public int Count { get; set; }
    }

    [DataContract]
    public sealed class HighlightElementRequest : RemoteMessage
    {
        [DataMember]
        public string ProviderType { get; set; }

        [DataMember]
        public string XPath { get; set; }

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public TimeSpan Duration { get; set; }
    }

    [DataContract]
    public sealed class HighlightElementResponse : RemoteMessage
    {
    }
}
