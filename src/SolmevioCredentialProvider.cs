/*
 * Registers the credential provider with COM. GetControls fixes the fields every tile shows, in
 * display order. Both factories pass this provider to a SolmevioCredentialTile, with the Windows
 * user for a user tile and with no user for the generic tile.
 */
using System.Runtime.InteropServices;
using Lithnet.CredentialProvider;

namespace SOLMEVIO.CredentialProvider;

[ComVisible(true)]
[Guid("c8f575dd-fa54-4c3d-ba54-bd829f512e04")]
[ProgId("SOLMEVIO.CredentialProvider")]
public sealed class SolmevioCredentialProvider : CredentialProviderBase
{
    public override IEnumerable<CredentialProviderControl> GetControls()
    {
        // Callers find these boxes by the literal keys "UserName" and "Password", so the
        // ControlKeys values used here must stay equal to them.
        return
        [
            new LabelControl(ControlKeys.ProviderLabel, "SOLMEVIO"),
            new TileImageControl(ControlKeys.ProviderLogo, "Logotipo"),
            new LabelControl(ControlKeys.Heading, "Iniciar sesión"),
            new LabelControl(ControlKeys.InformationLabel, "Correo institucional o cuenta de dominio."),
            new TextboxControl(ControlKeys.UserName, "Usuario"),
            new SecurePasswordTextboxControl(ControlKeys.Password, "Contraseña"),
            new SubmitButtonControl(ControlKeys.Submit, "Entrar")
        ];
    }

    public override CredentialTile3 CreateGenericTile()
    {
        return new SolmevioCredentialTile(this);
    }

    public override CredentialTile3 CreateUserTile(CredentialProviderUser user)
    {
        return new SolmevioCredentialTile(this, user);
    }
}
