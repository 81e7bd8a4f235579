namespace ObsaNex.Helpers;

/// <summary>
/// A Windows-style account name: "DOMAIN\name" or "name@domain" split into name and domain
/// (empty when the login names none).
/// </summary>
public readonly struct UserName
{
    public UserName(string name, string domain)
    {
        Name = name;
        Domain = domain;
    }

    public string Name { get; }
    public string Domain { get; }

    public static UserName Parse(string login)
    {
        ArgumentException.ThrowIfNullOrEmpty(login);
        var slash = login.IndexOf('\\');
        if (slash >= 0)
            return new UserName(login[(slash + 1)..], login[..slash]);
        var at = login.IndexOf('@');
        if (at >= 0)
            return new UserName(login[..at], login[(at + 1)..]);
        return new UserName(login, string.Empty);
    }
}
