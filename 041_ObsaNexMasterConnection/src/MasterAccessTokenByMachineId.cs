using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace ObsaNex.MasterConnection;

/// <summary>
/// Gets a token by posting this machine's id as JSON ({"MachineId":...}) to the given endpoint.
/// </summary>
internal class MasterAccessTokenByMachineId : MasterAccessTokenBase
{
    private readonly Uri _apiRequestUri;
    private readonly string _machineId;

    internal MasterAccessTokenByMachineId(HttpClient httpClient, Uri apiRequestUri, string machineId)
        : base(httpClient)
    {
        _apiRequestUri = apiRequestUri;
        _machineId = machineId;
    }

    protected override HttpRequestMessage GetAccessTokenRequestMessage()
    {
        var json = JsonSerializer.Serialize(new { MachineId = _machineId });
        return new HttpRequestMessage(HttpMethod.Post, _apiRequestUri)
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
    }
}
