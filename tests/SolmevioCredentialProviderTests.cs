/*
 * Runs the provider end to end against the stub broker. Each test builds a tile as LogonUI would,
 * types a user name and password, and checks the secure response the tile serializes.
 */
using System.Net;
using Lithnet.CredentialProvider;
using Microsoft.AspNetCore.Builder;
using SOLMEVIO.CredentialProvider;
using Xunit;

public sealed class SolmevioCredentialProviderTests : IAsyncLifetime
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets a fresh broker that
    /// InitializeAsync starts and DisposeAsync shuts down.
    /// </summary>
    private readonly WebApplication broker = AuthBroker.Build([]);

    public Task InitializeAsync()
    {
        return this.broker.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await this.broker.DisposeAsync();
    }

    /// <summary>
    /// A domain account passes through unchanged and a bare name gets CORPDOM. An address is
    /// swapped for the account the broker maps it to. Null means a user tile for LAB\jdoe with an
    /// empty box.
    /// </summary>
    [Theory]
    [InlineData("LAB\\jdoe", "secreto", "LAB\\jdoe")]
    [InlineData("jdoe", "secreto", "CORPDOM\\jdoe")]
    [InlineData(" Ana.Ruiz@solmevio.edu", "Sol-2026", "CORPDOM\\aruiz")]
    [InlineData(null, "secreto", "LAB\\jdoe")]
    public void SignsInWithTheDomainAccount(string? userName, string password, string account)
    {
        var response = Submit(userName, password);

        Assert.Equal(StatusIcon.None, response.StatusIcon);
        Assert.Equal(account, response.Domain + "\\" + response.Username);
        Assert.Equal(password, new NetworkCredential(string.Empty, response.Password).Password);
    }

    /// <summary>
    /// Covers an empty user name, an empty password, the broker's 401 for a wrong password, and its
    /// 503 for an address that has no mapped account.
    /// </summary>
    [Theory]
    [InlineData("", "secreto", "Escribe un usuario válido.")]
    [InlineData("jdoe", "", "La contraseña es requerida.")]
    [InlineData("ana.ruiz@solmevio.edu", "otra", "Usuario o contraseña incorrectos.")]
    [InlineData("luis.mora@solmevio.edu", "Mev-2026", "Active Directory")]
    public void RefusesWithTheTileMessage(string userName, string password, string message)
    {
        var response = Submit(userName, password);

        Assert.False(response.IsSuccess);
        Assert.Contains(message, response.StatusText);
    }

    [Fact]
    public async Task FallsBackToWindowsWhenTheBrokerIsUnreachable()
    {
        // With the broker stopped, the tile still succeeds, but it shows a warning and keeps the
        // address as the user name.
        await this.broker.StopAsync();

        var response = Submit("ana.ruiz@solmevio.edu", "Sol-2026");

        Assert.True(response.IsSuccess);
        Assert.Equal(StatusIcon.Warning, response.StatusIcon);
        Assert.Equal("ana.ruiz@solmevio.edu", response.Username);
    }

    private static CredentialResponseSecure Submit(string? userName, string password)
    {
        var provider = new SolmevioCredentialProvider();
        var tile = userName is null
            ? provider.CreateUserTile(new CredentialProviderUser("LAB\\jdoe"))
            : provider.CreateGenericTile();

        tile.Initialize();
        // Appending null adds nothing, so the user tile's box stays empty.
        tile.Controls.GetControl<TextboxControl>("UserName").Text += userName;
        tile.Controls.GetControl<SecurePasswordTextboxControl>("Password").Password =
            new NetworkCredential(string.Empty, password).SecurePassword;

        return (CredentialResponseSecure)tile.GetSerialization();
    }
}
