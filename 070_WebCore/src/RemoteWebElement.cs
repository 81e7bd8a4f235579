/*
 * Represents a page element that lives in another session, carried only by its Identifier, which
 * is the sole DataMember and so the only field written or read during DataContract serialization.
 * Every element operation it overrides, including clicking, highlighting, text and property reads,
 * key input, option selection, child lookup, positioning and MemberCall, throws
 * NotSupportedException before using any argument. Callers can keep and pass on the object, but
 * cannot act on it through the WebElement API.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading;

using VALVINOR.Serialization;

namespace Web.Core
{
    /// <summary>
    /// A deserialized <see cref="WebElement"/> Data Transfer Object
    /// </summary>
    [DataContract]
    public sealed class RemoteWebElement : WebElement
    {
        /// <summary>
        /// One message shared by all the overrides, so each unsupported element call fails with the
        /// same text; unlike the browser class, none of these overrides carries DoesNotReturn.
        /// </summary>
        private const string NotSupportedMessage =
            "This operation is not supported by the DTO.";

        /// <summary>
        /// An identifier for this remote object in the remote session
        /// </summary>
        [DataMember]
        public ISerializableIdentifier<WebElement> Identifier { get; set; }

        /// <inheritdoc />
        public override void Click(int timeout_ms = 10000, CancellationToken ct = default) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override void DoubleClick(int timeout_ms = 10000, CancellationToken ct = default) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override void Highlight(int duration_ms) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override string GetText() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override string GetProperty(string propertyName) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override void SendKeys(string text) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override void SelectOption() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override List<WebElement> GetChildElements() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override List<WebElement> All() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override Rectangle GetAbsolutePosition(int timeout_ms) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override string MemberCall(string customFunction) => throw new NotSupportedException(NotSupportedMessage);
    }
}
