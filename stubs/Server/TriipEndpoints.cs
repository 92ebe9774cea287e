// Stands in for the company server's trip (Triip) API and its sign-in (token) endpoint: the timetables of the
// operations in data/triip.json, and client-credentials tokens that the timetable route asks for.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Dalnolia.Server;

public static class TriipEndpoints
{
    private const int ExpiresIn = 3600;

    public static void Map(WebApplication app, ServerState state)
    {
        // The sign-in: a token for the client credentials sent, valid for ExpiresIn seconds.
        app.MapPost("/api/autenticador/connect/token", async (HttpRequest request) =>
        {
            var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            if (form == null || form["grant_type"] != "client_credentials"
                || string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
                return Results.Json(new { error = "invalid_client" }, statusCode: 400);

            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            state.Post("token", new JsonObject
            {
                ["access_token"] = token,
                ["client_id"] = form["client_id"].ToString(),
                ["scope"] = form["scope"].ToString(),
                ["expira"] = DateTimeOffset.UtcNow.AddSeconds(ExpiresIn).ToUnixTimeSeconds()
            });
            return Results.Json(new { access_token = token, expires_in = ExpiresIn, token_type = "Bearer" });
        });

        // The timetable of one operation: its lines with their services, schedules and departures.
        app.MapGet("/api/mobile/v2/linha/{codigoOperacao:int}", (int codigoOperacao, HttpRequest request) =>
        {
            if (!TokenValido(state, request))
                return Results.Json(new { success = false }, statusCode: 401);

            var linhas = state.Data("triip")["linhas"]!.AsArray()
                .Where(l => (int)l!["idOperacao"]! == codigoOperacao)
                .Select(l => l!.DeepClone())
                .ToList();
            return Results.Json(new { success = true, data = linhas });
        });
    }

    /// <summary>Whether the request carries "Authorization: Bearer {token}" with a token issued here and not expired.</summary>
    private static bool TokenValido(ServerState state, HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ") || header.Length <= 7)
            return false;

        var token = header.Substring(7).Trim();
        var agora = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return state.PostedOf("token").Any(t => (string)t["access_token"]! == token && (long)t["expira"]! > agora);
    }
}
