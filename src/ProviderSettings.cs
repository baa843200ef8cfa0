/*
 * Reads settings.json from beside the running binary; a missing file throws, and JSON names must
 * match DomainNetbios and BrokerUrl exactly, case included.
 */
using System.Text.Json;

namespace SOLMEVIO.CredentialProvider;

internal sealed class ProviderSettings
{
    public string DomainNetbios { get; set; } = string.Empty;

    public Uri? BrokerUrl { get; set; }

    public static ProviderSettings Load()
    {
        return JsonSerializer.Deserialize<ProviderSettings>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")))!;
    }
}
