/*
 * Accepts only an address with a single @, text on both sides, and no backslash, whitespace or
 * control character, and returns it trimmed and lowercased.
 */
namespace SOLMEVIO.AuthBroker.Core.Identity;

internal sealed record UserIdentity(string UserName);

internal static class UserIdentityClassifier
{
    public static bool TryParse(string? value, out UserIdentity? identity)
    {
        var address = value?.Trim() ?? string.Empty;
        var parts = address.Split('@');

        identity = parts.Length == 2 && !parts.Contains(string.Empty) &&
                   !address.Any(c => c == '\\' || char.IsWhiteSpace(c) || char.IsControl(c))
            ? new UserIdentity(address.ToLowerInvariant())
            : null;

        return identity is not null;
    }
}
