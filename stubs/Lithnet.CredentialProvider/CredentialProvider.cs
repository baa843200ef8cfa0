// Stand-in for the unserved Lithnet.CredentialProvider package: what the provider calls, no COM.
using System.Security;

namespace Lithnet.CredentialProvider;

public enum GenericTileDisplayMode
{
    WhenUnlocking
}

public enum StatusIcon
{
    None,
    Warning,
    Error
}

public sealed record CredentialProviderUser(string QualifiedUserName);

public abstract class CredentialProviderBase
{
    public abstract IEnumerable<CredentialProviderControl> GetControls();

    public abstract CredentialTile3 CreateGenericTile();

    public abstract CredentialTile3 CreateUserTile(CredentialProviderUser user);
}

public abstract class CredentialTile3
{
    protected CredentialTile3(CredentialProviderBase credentialProvider)
    {
        this.Controls = new ControlCollection(credentialProvider.GetControls());
    }

    protected CredentialTile3(CredentialProviderBase credentialProvider, CredentialProviderUser user)
        : this(credentialProvider)
    {
        this.User = user;
    }

    public ControlCollection Controls { get; }

    public CredentialProviderUser? User { get; }

    public GenericTileDisplayMode GenericTileDisplayMode { get; set; }

    public virtual void Initialize()
    {
    }

    public CredentialResponseBase GetSerialization()
    {
        return this.GetCredentials();
    }

    protected abstract CredentialResponseBase GetCredentials();
}

public sealed class ControlCollection(IEnumerable<CredentialProviderControl> controls) : List<CredentialProviderControl>(controls)
{
    public T GetControl<T>(string key)
        where T : CredentialProviderControl
    {
        return this.OfType<T>().First(control => control.Key == key);
    }
}

public class CredentialProviderControl(string key, string label)
{
    public string Key { get; } = key;

    public string Label { get; } = label;
}

public sealed class TileImageControl(string key, string label) : CredentialProviderControl(key, label);

public sealed class LabelControl(string key, string label) : CredentialProviderControl(key, label);

public sealed class SubmitButtonControl(string key, string label) : CredentialProviderControl(key, label);

public sealed class TextboxControl(string key, string label) : CredentialProviderControl(key, label)
{
    public string Text { get; set; } = string.Empty;
}

public sealed class SecurePasswordTextboxControl(string key, string label) : CredentialProviderControl(key, label)
{
    public SecureString Password { get; set; } = new();
}

public class CredentialResponseBase
{
    public bool IsSuccess { get; set; }

    public StatusIcon StatusIcon { get; set; }

    public string? StatusText { get; set; }
}

public sealed class CredentialResponseSecure : CredentialResponseBase
{
    public string? Domain { get; set; }

    public string? Username { get; set; }

    public SecureString? Password { get; set; }
}
