/*
 * Windows logon tile that checks the entered user name and password and turns them into a domain
 * credential response. Names the identity classifier cannot parse go straight to Windows as domain
 * logons. Parsed names are first checked by the broker, whose answer supplies the domain and
 * account used for the logon. If the broker cannot decide, the typed credential is still submitted
 * with a warning. The exception is a reported directory synchronization failure, which ends in an
 * error.
 */
using System.Runtime.InteropServices;
using Lithnet.CredentialProvider;

namespace SOLMEVIO.CredentialProvider;

internal sealed class SolmevioCredentialTile : CredentialTile3
{
    private TextboxControl? userNameControl;
    private SecurePasswordTextboxControl? passwordControl;

    public SolmevioCredentialTile(CredentialProviderBase credentialProvider)
        : base(credentialProvider)
    {
        this.GenericTileDisplayMode = GenericTileDisplayMode.WhenUnlocking;
    }

    public SolmevioCredentialTile(CredentialProviderBase credentialProvider, CredentialProviderUser user)
        : base(credentialProvider, user)
    {
    }

    public override void Initialize()
    {
        this.userNameControl = this.Controls.GetControl<TextboxControl>(ControlKeys.UserName);
        this.passwordControl = this.Controls.GetControl<SecurePasswordTextboxControl>(ControlKeys.Password);
        // Prefills the tile user's qualified name, or leaves the box empty for the generic tile
        // that has no user.
        this.userNameControl!.Text = this.User?.QualifiedUserName ?? string.Empty;
    }

protected override CredentialResponseBase GetCredentials()
{
    // Settings are needed here only for the default NetBIOS domain, so a load failure falls back
    // to a fixed domain and name validation still works.
    var settings = TryLoadDomainOnlySettings();

    if (!TryGetWindowsLogonName(
        userNameControl!.Text,
        settings.DomainNetbios,
        out var domain,
        out var userName))
    {
        return Failure("Escribe un usuario válido.");
    }

    var securePassword = passwordControl!.Password;

    if (securePassword.Length == 0)
    {
        return Failure("La contraseña es requerida.");
    }

    // A name the classifier cannot parse skips the broker and logs on with the locally split
    // domain and user.
    if (!SOLMEVIO.AuthBroker.Core.Identity.UserIdentityClassifier.TryParse(
            userNameControl!.Text,
            out var identity) ||
        identity is null)
    {
        return DomainCredential(
            domain,
            userName,
            securePassword);
    }

    // The broker call needs the password as plain text, so it is copied out of the SecureString
    // only on this path.
    var password = CopyToManagedString(securePassword);

    try
    {
        BrokerDecision decision;

        try
        {
            // Settings are reloaded inside this try, so a load failure becomes an Unavailable
            // decision instead of an exception; failures from the broker call, such as TLS or
            // network errors, land in the same catch.
            settings = ProviderSettings.Load();

            using var client = new BrokerClient(settings);

            decision = client
                .AuthenticateAsync(
                    identity.UserName,
                    password)
                .GetAwaiter()
                .GetResult();
        }
        catch
        {
            decision = BrokerDecision.Unavailable(
                "LOCAL_CONFIGURATION_OR_TLS_ERROR");
        }

        if (decision.Kind == BrokerDecisionKind.Authorized)
        {
            // On success the broker's domain and user name replace the typed ones, while the typed
            // SecureString is still sent as the password.
            return DomainCredential(
                decision.Domain,
                decision.UserName,
                securePassword);
        }

        if (decision.Kind == BrokerDecisionKind.InvalidCredentials)
        {
            return Failure("Usuario o contraseña incorrectos.");
        }

        if (decision.ErrorCode == "DIRECTORY_SYNCHRONIZATION_FAILED")
        {
            return Failure(
                "La contraseña institucional fue aceptada, pero no se pudo preparar la cuenta en Active Directory. Intenta nuevamente o contacta a soporte.");
        }

        // Every other Unavailable outcome falls back to the locally split name; because status
        // text is passed, DomainCredential shows a warning icon.
        return DomainCredential(
            domain,
            userName,
            securePassword,
            "El servicio de autenticación no está disponible; Windows validará la última contraseña de dominio registrada.");
    }
    finally
    {
        password = string.Empty;
    }
}

    private static ProviderSettings TryLoadDomainOnlySettings()
    {
        try
        {
            return ProviderSettings.Load();
        }
        catch
        {
            return new ProviderSettings
            {
                DomainNetbios = "CORPDOM"
            };
        }
    }

    private static bool TryGetWindowsLogonName(
        string? enteredName,
        string defaultDomain,
        out string domain,
        out string userName)
    {
        domain = string.Empty;
        userName = enteredName?.Trim() ?? string.Empty;

        if (userName.Length is 0 or > 256 || userName.Any(char.IsControl))
        {
            return false;
        }

        // Because the split is at the last backslash, "a\b\c" leaves "a\b" as the domain, and the
        // next check rejects it.
        var separator = userName.LastIndexOf('\\');

        if (separator >= 0)
        {
            domain = userName[..separator];
            userName = userName[(separator + 1)..];

            if (domain.Length is 0 or > 256 ||
                domain.Contains('\\') ||
                userName.Length is 0)
            {
                return false;
            }
        }
        else if (!userName.Contains('@'))
        {
            domain = defaultDomain;
        }

        // These checks also cover a defaultDomain taken from settings, which was not checked
        // earlier.
        return userName.Length > 0 &&
               domain.Length <= 256 &&
               !domain.Any(char.IsControl);
    }

    /// <summary>
    /// Passing statusText marks an otherwise successful response with a warning icon; without it no
    /// icon is shown.
    /// </summary>
    private static CredentialResponseSecure DomainCredential(
        string? domain,
        string? userName,
        System.Security.SecureString password,
        string? statusText = null)
    {
        return new CredentialResponseSecure
        {
            IsSuccess = true,
            StatusIcon = statusText is null
                ? StatusIcon.None
                : StatusIcon.Warning,
            StatusText = statusText,
            Domain = domain,
            Username = userName,
            Password = password
        };
    }

    private static CredentialResponseSecure Failure(string message)
    {
        return new CredentialResponseSecure
        {
            IsSuccess = false,
            StatusIcon = StatusIcon.Error,
            StatusText = message
        };
    }

    /// <summary>
    /// Copies the SecureString into a managed string through an unmanaged Unicode buffer, reading
    /// exactly value.Length characters. The buffer is zeroed and freed in finally even if the
    /// conversion throws, but only when allocation succeeded.
    /// </summary>
    private static string CopyToManagedString(System.Security.SecureString value)
    {
        var pointer = IntPtr.Zero;

        try
        {
            pointer = Marshal.SecureStringToGlobalAllocUnicode(value);

            return Marshal.PtrToStringUni(pointer, value.Length) ?? string.Empty;
        }
        finally
        {
            if (pointer != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
