using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace SOLMEVIO.CredentialProvider;

internal enum BrokerDecisionKind
{
    Authorized,
    InvalidCredentials,
    Unavailable
}

internal static class ControlKeys
{
    public const string ProviderLabel = "ProviderLabel";
    public const string ProviderLogo = "ProviderLogo";
    public const string Heading = "Heading";
    public const string InformationLabel = "InformationLabel";
    public const string UserName = "UserName";
    public const string Password = "Password";
    public const string Submit = "Submit";
}
