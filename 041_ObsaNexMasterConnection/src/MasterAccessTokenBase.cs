/*
 * Holds a JWT bearer token fetched over HTTP together with its validity window. RefreshAsync runs
 * one refresh at a time behind a single-slot semaphore. It sends the request a subclass builds,
 * adding the current token as a Bearer header once one is held. It then reads access_token from
 * the JSON body and takes the validity times from the JWT. Until a refresh succeeds, or after
 * Deinitialize, Value, ValidFrom and ValidTo throw. Dispose also disposes the HttpClient given to
 * the constructor.
 */
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Headers;

namespace ObsaNex.MasterConnection;

internal abstract class MasterAccessTokenBase : IAccessToken, IDisposable
{
    private readonly HttpClient _httpClient;
    /// <summary>
    /// A count of one serializes refreshes. Concurrent callers wait, then each sends its own
    /// request in turn.
    /// </summary>
    private readonly SemaphoreSlim _refreshSemaphore;

    private string? _value;
    private DateTimeOffset? _validFrom;
    private DateTimeOffset? _validTo;

    public MasterAccessTokenBase(HttpClient httpClient)
    {
        _httpClient = httpClient;
        _refreshSemaphore = new SemaphoreSlim(1, 1);
    }

    /// <summary>
    /// Only _value is tested. The attribute's claim about all three fields holds because
    /// RefreshAsync sets them together and Deinitialize clears them together.
    /// </summary>
    [MemberNotNullWhen(true, nameof(_value), nameof(_validFrom), nameof(_validTo))]
    public bool IsInitialized => _value != null;

    public string Value => _value ?? throw new InvalidOperationException("Token wasn't initialized.");
    public DateTimeOffset ValidFrom => _validFrom ?? throw new InvalidOperationException("Token wasn't initialized.");
    public DateTimeOffset ValidTo => _validTo ?? throw new InvalidOperationException("Token wasn't initialized.");

    /// <summary>
    /// After this, IsInitialized is false and the next refresh is sent without an Authorization
    /// header.
    /// </summary>
    public void Deinitialize()
    {
        _value = null;
        _validFrom = null;
        _validTo = null;
    }

    public async Task RefreshAsync(CancellationToken cancellationToken = default)
    {
        // If cancelled while waiting, this throws before the try block, so nothing is released.
        await _refreshSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            using var requestMessage = GetAccessTokenRequestMessage();
            if (IsInitialized)
            {
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Value);
            }
            AccessTokenApiResponse? response;
            using (var responseMessage = await GetResponseAsync(requestMessage, cancellationToken).ConfigureAwait(false))
            {
                response = await ParseResponseAsync(responseMessage.Content, cancellationToken).ConfigureAwait(false);

                // A null body, a missing property or a blank token all fail here, and the previous
                // token fields stay unchanged.
                if (string.IsNullOrWhiteSpace(response?.AccessToken))
                    throw new InvalidOperationException("Invalid token response from EVVIVIO Master.");
            }
            (var value, var validFrom, var validTo) = ParseJwtToken(response.AccessToken);
            // The fields are assigned only after parsing succeeds, so a failed refresh keeps the
            // old token.
            _value = value;
            _validFrom = validFrom;
            _validTo = validTo;
        }
        finally
        {
            _refreshSemaphore.Release();
        }
    }

    protected abstract HttpRequestMessage GetAccessTokenRequestMessage();

    private async Task<HttpResponseMessage> GetResponseAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
    {
        // With ResponseHeadersRead the call returns once headers arrive. On success the message is
        // returned undisposed because the caller still reads its body.
        var responseMessage = await _httpClient.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
        try
        {
            responseMessage.EnsureSuccessStatusCode();
        }
        catch (HttpRequestException httpRequestException)
        {
            // The error body is copied into the new exception's message, the original exception
            // becomes the inner one, and the response is disposed either way.
            try
            {
                var rawResponse = await responseMessage.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                throw new HttpRequestException("Token request error. Message: " + rawResponse, httpRequestException);
            }
            finally
            {
                responseMessage.Dispose();
            }
        }
        return responseMessage;
    }

    private async Task<AccessTokenApiResponse?> ParseResponseAsync(HttpContent httpContent, CancellationToken cancellationToken)
    {
        return await httpContent.ReadFromJsonAsync<AccessTokenApiResponse>(cancellationToken: cancellationToken).ConfigureAwait(false);
    }

    private (string value, DateTimeOffset validFrom, DateTimeOffset validTo) ParseJwtToken(string accessToken)
    {
        var handler = new JwtSecurityTokenHandler();
        // ReadJwtToken only decodes the token and does no signature or lifetime validation. A
        // malformed token throws here.
        var securityToken = handler.ReadJwtToken(accessToken);
        return (accessToken, securityToken.ValidFrom, securityToken.ValidTo);
    }

    public void Dispose()
    {
        // The injected HttpClient is disposed as well, so it cannot be used elsewhere afterwards.
        _refreshSemaphore?.Dispose();
        _httpClient?.Dispose();
    }

    /// <summary>
    /// Only the access_token property is bound; other JSON properties are ignored.
    /// </summary>
    private sealed class AccessTokenApiResponse
    {
        [JsonPropertyName("access_token")]
        public string? AccessToken { get; set; }
    }
}
