/*
 * A delegating handler that passes each request to its inner handler and returns the response
 * unchanged, reading the request and response bodies as text around the call; DebuggerStepThrough
 * makes the debugger step over it.
 */
using System.Diagnostics;

namespace ObsaNex.MasterConnection.Helpers;

[DebuggerStepThrough]
public class HttpClientDiagnosticsHandler : DelegatingHandler
{
    public HttpClientDiagnosticsHandler(HttpMessageHandler innerHandler) : base(innerHandler)
    {
    }

    /// <summary>
    /// With no inner handler, one must be assigned before the first send, as DelegatingHandler
    /// requires.
    /// </summary>
    public HttpClientDiagnosticsHandler()
    {
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var totalElapsedTime = Stopwatch.StartNew();

        if (request.Content != null)
        {
            var requestContent = await request.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        var responseElapsedTime = Stopwatch.StartNew();
        
        HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

        if (response.Content != null)
        {
            var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
    
        responseElapsedTime.Stop();

        totalElapsedTime.Stop();

        return response;
    }
}
