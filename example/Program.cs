// Does LogonUI's part and no more: takes a tile, types into it and presses submit.
using System.Net;
using Lithnet.CredentialProvider;
using SOLMEVIO.CredentialProvider;

// Drives one tile from the command line. With two arguments, a generic tile takes the first as the
// user name; otherwise a user tile for the current Windows account is used, and the last argument
// is always the password.
var provider = new SolmevioCredentialProvider();
var tile = args.Length == 2
    ? provider.CreateGenericTile()
    : provider.CreateUserTile(new CredentialProviderUser($"{Environment.UserDomainName}\\{Environment.UserName}"));

tile.Initialize();

foreach (var control in tile.Controls)
{
    Console.WriteLine($"{control.Key}: {control.Label}");
}

// Appending null changes nothing, so with one argument the user name box stays empty.
tile.Controls.GetControl<TextboxControl>("UserName").Text += args.Length == 2 ? args[0] : null;
tile.Controls.GetControl<SecurePasswordTextboxControl>("Password").Password =
    new NetworkCredential(string.Empty, args[^1]).SecurePassword;

var response = (CredentialResponseSecure)tile.GetSerialization();

Console.WriteLine($"{response.IsSuccess} {response.StatusIcon} {response.StatusText} {response.Domain}\\{response.Username}");
