// Stands in for the SOLMEVIO authentication broker: its answers, from a small directory of its own.
AuthBroker.Build(args).Run();

public static class AuthBroker
{
    private static readonly Dictionary<string, (string Password, string? Account)> Users = new()
    {
        ["ana.ruiz@solmevio.edu"] = ("Sol-2026", "aruiz"),
        ["luis.mora@solmevio.edu"] = ("Mev-2026", null)
    };

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.Create(args);

        app.MapPost("/authenticate", (Credentials credentials) =>
            !Users.TryGetValue(credentials.UserName, out var user) || user.Password != credentials.Password
                ? Results.Unauthorized()
                : user.Account is null
                    ? Results.Json(new { errorCode = "DIRECTORY_SYNCHRONIZATION_FAILED" }, statusCode: 503)
                    : Results.Ok(new { domain = "CORPDOM", userName = user.Account }));

        return app;
    }
}

public sealed record Credentials(string UserName, string Password);
