/*
 * Posts a queue-item completion record as JSON to a fixed relative path on the shared HttpClient.
 */
using System.Net.Http.Json;
using VALVINOR.Master;
using VALVINOR.Master.Queues;

namespace ObsaNex.MasterConnection.MasterConnectors;

public class QueueApi
{
    private const string _queuesBaseUrl = "/api/Queues";
    private const string _queuesConfirmElemExtUrl = "/api/Queues/ConfirmQueueItemProcessFinishExt";
    
    private HttpClient _httpClient;

    public QueueApi(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task ConfirmQueueItemProcessFinishExtAsync(QueueItemConfirmApiInputData apiRequestData, CancellationToken cancellationToken)
    {
        HttpResponseMessage response = await _httpClient.PostAsync(_queuesConfirmElemExtUrl,
            JsonContent.Create(apiRequestData), cancellationToken);
        var responseData = await response.Content.ReadAsStringAsync();
        try
        {
            response.EnsureSuccessStatusCode();
        }
        catch (Exception e)
        {
            // The body is read before the status check so that, on failure, its first line becomes
            // the message of the thrown exception, with the HTTP error as inner exception; the
            // body of a successful response is discarded.
            throw new Exception(responseData.Split("\r\n")[0], e);
        }
    }
}
