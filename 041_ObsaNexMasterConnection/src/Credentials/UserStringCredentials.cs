using Newtonsoft.Json;

namespace ObsaNex.MasterConnection.Credentials;

/// <summary>
/// Credentials with username as a string and password
/// </summary>
[JsonObject]
public class UserStringCredentials
{
    /// <summary>
    /// These JSON names match the anonymous login object that MasterConnector.RequestTokenAsync
    /// sends.
    /// </summary>
    [JsonProperty("username")]
    public string UserName { get; }
    [JsonProperty("password")]
    public string Password { get; }

    public UserStringCredentials(string userName, string password)
    {
        UserName = userName;
        Password = password;
    }
}
