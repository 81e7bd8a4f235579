/*
 * Represents a browser that lives in another session, carried here only by the Identifier
 * property, which is its sole DataMember and so the only state that survives DataContract
 * serialization. Every override in the class, from URL and navigation through script execution,
 * HTML retrieval, tab handling and element search, throws NotSupportedException with the same
 * message. Code holding one can read, set or pass on Identifier, but any inherited browser
 * operation fails at once. Timeouts and cancellation tokens passed to WaitLoad, FindElement or
 * FindElements are never looked at, since the exception is thrown before anything else runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Threading;

using VALVINOR.Serialization;

namespace Web.Core
{
    /// <summary>
    /// A deserialized <see cref="WebBrowser"/> Data Transfer Object
    /// </summary>
    [DataContract]
    public sealed class RemoteWebBrowser : WebBrowser
    {
        /// <summary>
        /// Every override below throws with this one text, so all unsupported browser calls report
        /// the same message. Most of those overrides carry DoesNotReturn, which tells nullable flow
        /// analysis that code after such a call cannot be reached; for value-returning members such
        /// as ExecuteJSCode or GetOpenedTabs this means a caller's use of the result is never
        /// treated as a possible null dereference.
        /// </summary>
        private const string NotSupportedMessage =
            "This operation is not supported by the DTO.";

        /// <summary>
        /// An identifier for this remote object in the remote session
        /// </summary>
        [DataMember]
        public ISerializableIdentifier<WebBrowser> Identifier { get; set; }

        /// <inheritdoc />
        public override string URL => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void Navigate(string url, int timeout_ms) =>
            throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void GoBack(int timeout_ms) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void GoForward(int timeout_ms) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void RefreshPage(int timeout_ms) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void WaitLoad(CancellationToken ct = default, int timeout_ms = 10000) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void Close() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        public override void CloseBrowser() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override string ExecuteJSCode(string jscode) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override string GetHTML() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void CreateTab() => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override WebElement FindElement(string path, ElementSearchBy searchBy, int timeout_ms, Action CheckPauseOrCancelAction, CancellationToken ct = default) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override List<WebElement> FindElements(string path, ElementSearchBy searchBy, int timeout_ms, Action CheckPauseOrCancelAction, CancellationToken ct = default) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override void SwitchToTab(string tabTitle) => throw new NotSupportedException(NotSupportedMessage);

        /// <inheritdoc />
        [DoesNotReturn]
        public override IReadOnlyList<string> GetOpenedTabs() => throw new NotSupportedException(NotSupportedMessage);
    }
}
