using ObsaNex.Helpers;

namespace Agent.Hosting;

/// <summary>
/// Equality of account names as this library compares them (UserName in 041 declares no ==):
/// name and domain, ignoring case.
/// </summary>
public static class UserNameOperators
{
    extension(UserName)
    {
        public static bool operator ==(UserName left, UserName right)
            => string.Equals(left.Name, right.Name, StringComparison.OrdinalIgnoreCase)
               && string.Equals(left.Domain ?? "", right.Domain ?? "", StringComparison.OrdinalIgnoreCase);

        public static bool operator !=(UserName left, UserName right) => !(left == right);
    }
}
