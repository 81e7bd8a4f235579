using System.Runtime.Serialization;
using VALVINOR.Serialization;
using VisualProvider;

namespace VisualProvider.WindowsDesktop
{
    /// <summary>
    /// An element saved as its XPath; the provider finds it again.
    /// </summary>
    [DataContract]
    public abstract class XPathSerializableIdentifier<T> : ISerializableIdentifier<T> where T : class, IVisualElementXPath
    {
        [DataMember]
        public string XPath { get; set; }

        protected abstract Win32VisualProviderBase<T> GetVisualProvider();

        public T ToObject() => GetVisualProvider().GetElementByXPathAsync(XPath).GetAwaiter().GetResult();

        object ISerializableIdentifier.ToObject() => ToObject();
    }
}
