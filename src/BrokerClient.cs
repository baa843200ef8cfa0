/*
 * Posts a user name and password as JSON to the broker's authenticate endpoint and maps the HTTP
 * answer to one of three decisions: authorized, invalid credentials, or unavailable with an error
 * code. The response body is read as a BrokerDecision, so the broker supplies Domain, UserName and
 * ErrorCode, while the client sets Kind from the status code.
 */
using System.Net;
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

internal sealed record BrokerDecision(BrokerDecisionKind Kind, string? Domain = null, string? UserName = null, string? ErrorCode = null)
{
    public static BrokerDecision Unavailable(string errorCode)
    {
        return new BrokerDecision(BrokerDecisionKind.Unavailable, ErrorCode: errorCode);
    }
}

internal sealed class BrokerClient(ProviderSettings settings) : IDisposable
{
    private readonly HttpClient httpClient = new() { BaseAddress = settings.BrokerUrl };

    public async Task<BrokerDecision> AuthenticateAsync(string userName, string password)
    {
        using var response = await this.httpClient.PostAsJsonAsync("authenticate", new { userName, password });

        // A 401 is decided before the body is read, so any content it carries is ignored.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            return new BrokerDecision(BrokerDecisionKind.InvalidCredentials);
        }

        var answer = await response.Content.ReadFromJsonAsync<BrokerDecision>();

        // Any status other than 200 or 401 becomes Unavailable, carrying the broker's ErrorCode if
        // the body had one and the status name otherwise, e.g. "ServiceUnavailable" for a 503.
        return response.StatusCode == HttpStatusCode.OK
            ? answer! with { Kind = BrokerDecisionKind.Authorized }
            : BrokerDecision.Unavailable(answer?.ErrorCode ?? response.StatusCode.ToString());
    }

    public void Dispose()
    {
        this.httpClient.Dispose();
    }
}
