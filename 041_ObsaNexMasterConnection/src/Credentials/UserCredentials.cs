/*
 * Pairs a UserName value with a password and lets callers deconstruct the pair into three strings.
 */
using ObsaNex.Helpers;

namespace ObsaNex.MasterConnection.Credentials;

/// <summary>
/// Credentials with UserName struct
/// </summary>
public class UserCredentials
{
    public UserName UserName { get; }
    public string Password { get; }

    public UserCredentials(in UserName userName, string password)
    {
        UserName = userName;
        Password = password;
    }

    /// <summary>
    /// Supports var (user, domain, pwd) = credentials; the outputs come in the order name, domain,
    /// password.
    /// </summary>
    public void Deconstruct(out string userName, out string domainName, out string password)
    {
        userName = UserName.Name;
        domainName = UserName.Domain;
        password = Password;
    }
}
