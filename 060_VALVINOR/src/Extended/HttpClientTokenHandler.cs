/*
 * Message handler that sets a bearer Authorization header on every outgoing request. It asks the
 * supplied provider for a token each time and stops the request if none comes back. The header
 * object is rebuilt only when the token text changes.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Extended;

public class HttpClientTokenHandler : DelegatingHandler
{
    private readonly Func<Task<string>> _accessTokenProvider;

    /// <summary>
    /// The last token seen and its header; a new header is built only when the provider returns
    /// different text.
    /// </summary>
    private string _cachedToken;
    private AuthenticationHeaderValue _cachedAuthorizationHeader;

    public HttpClientTokenHandler(Func<Task<string>> accessTokenProvider)
        : this(accessTokenProvider, new HttpClientHandler()) { }

    public HttpClientTokenHandler(Func<Task<string>> accessTokenProvider, HttpMessageHandler innerHandler)
    {
        _accessTokenProvider = accessTokenProvider ?? throw new ArgumentNullException(nameof(accessTokenProvider));
        InnerHandler = innerHandler ?? throw new ArgumentNullException(nameof(innerHandler));
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The provider is called for every request, so any caching or refreshing of tokens is up
        // to the provider.
        var token = await _accessTokenProvider();

        // A null token throws before the request reaches the inner handler, so nothing is sent
        // without credentials.
        if (token == null)
        {
            throw new InvalidOperationException("Failed to get authentication token.");
        }

        if (_cachedToken != token)
        {
            _cachedToken = token;
            _cachedAuthorizationHeader = new AuthenticationHeaderValue("Bearer", _cachedToken);
        }

        // Replaces any Authorization header already set on the request.
        request.Headers.Authorization = _cachedAuthorizationHeader;

        return await base.SendAsync(request, cancellationToken);
    }
}
