/*
 * Wraps received data together with a fixed confirmation text. The object converts itself into a
 * JObject with the keys message and data by serializing itself and parsing the result.
 */
using ChromeMessagingHost.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ChromeMessagingHost.NativeMessagingCore;

internal class ResponseConfirmation
{
    [JsonProperty( "message" )]
    public string Message { get; set; }

    [JsonProperty( "data" )]
    public JObject Data { get; set; }

    public ResponseConfirmation( JObject data )
    {
        Data = data;
        Message = "Confirmation of received data";
    }

    public JObject GetJObject()
    {
        return JsonConvert.DeserializeObject<JObject>( JsonConvert.SerializeObject( this ) );
    }
}
