// Stands in for the company server's trip (Triip) API and its sign-in (token) endpoint: the timetables of the
// operations in data/triip.json, the tickets sold for a line and departure (data/triip.json "vendas"), the
// company's copies of the six kinds of ANTT log, and client-credentials tokens that these routes ask for.
using System.Globalization;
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

        // The tickets sold for a line identifier and departure (date and time), issued after dataEmissao when given.
        app.MapGet("/api/mobile/v2/log/vendaPassagem", (string identificadorLinha, string dataViagem, string? dataEmissao, HttpRequest request) =>
        {
            if (!TokenValido(state, request))
                return Results.Json(new { success = false }, statusCode: 401);
            if (!Data(dataViagem, out var viagem) || dataEmissao != null && !Data(dataEmissao, out _))
                return Results.Json(new { success = false }, statusCode: 400);
            Data(dataEmissao, out var emitidosApos);

            var vendas = state.Data("triip")["vendas"]!.AsArray()
                .Where(v => (string)v!["linha"]! == identificadorLinha && (string)v["horarioViagem"]! == viagem.ToString("HH:mm"))
                .Select(v =>
                {
                    var venda = v!.DeepClone().AsObject();
                    var emissao = viagem.Date.AddDays(-(int)venda["diasAntesEmissao"]!);
                    venda["dataEmissao"] = emissao.ToString("yyyy-MM-ddT00:00:00");
                    return (venda, emitido: emissao.Add(TimeSpan.Parse((string)venda["horaEmissao"]!)));
                })
                .Where(v => dataEmissao == null || v.emitido > emitidosApos)
                .Select(v => (JsonNode)v.venda)
                .ToArray();
            return Results.Json(new { success = true, data = new JsonArray(vendas) });
        });

        // The company's copy of each ANTT log with the regulator's answer: POST the first time, PUT (an update of a
        // copy already held) after each new answer. Kept by kind as {Metodo, Log}; the latest of an id is its copy.
        var tipos = new[] { "inicioFimViagemRegular", "inicioFimViagemFretado", "bilheteEmbarque", "jornadaTrabalhoMotorista", "detectorParada", "velocidadeTempoLocalizacao" };
        app.MapMethods("/api/mobile/v2/log/{tipo}", new[] { "POST", "PUT" }, async (string tipo, HttpRequest request) =>
        {
            if (!tipos.Contains(tipo))
                return Results.NotFound();
            if (!TokenValido(state, request))
                return Results.Json(new { success = false }, statusCode: 401);

            var log = await JsonNode.ParseAsync(request.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
            var id = (string?)log?["IdLogDispositivo"];
            if (string.IsNullOrEmpty(id))
                return Results.Json(new { success = false }, statusCode: 400);
            if (request.Method == "PUT" && !state.PostedOf("log/" + tipo).Any(c => (string)c["Log"]!["IdLogDispositivo"]! == id))
                return Results.Json(new { success = false }, statusCode: 404);

            state.Post("log/" + tipo, new JsonObject { ["Metodo"] = request.Method, ["Log"] = log });
            return Results.Json(new { success = true });
        });
    }

    /// <summary>A date and time as the app's query strings give it (ISO, invariant or pt-BR), read as local time.</summary>
    private static bool Data(string? texto, out DateTime data) =>
        DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out data)
        || DateTime.TryParse(texto, new CultureInfo("pt-BR"), DateTimeStyles.None, out data);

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
