// Stands in for the regulator's (ANTT) Monitriip API, which can't be had here: the six POST routes that receive the
// trip logs, under /antt (the address the configuration's "EDS" flag gives). Each log is checked for the fields the
// regulator requires (data/triip.json "antt") and answered with its code, message, transaction id and errors.
using System.Text.Json.Nodes;

namespace Dalnolia.Server;

public static class AnttEndpoints
{
    public static void Map(WebApplication app, ServerState state)
    {
        app.MapPost("/antt/InserirLog{tipo}", async (string tipo, HttpRequest request) =>
        {
            var antt = state.Data("triip")["antt"]!;
            var regras = antt["logs"]![tipo];
            if (regras == null)
                return Results.NotFound();
            // A call without the regulator's token gets no log answer.
            if (request.Headers.Authorization.ToString() != (string)antt["token"]!)
                return Results.StatusCode(401);

            var log = await JsonNode.ParseAsync(request.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
            var erros = Faltantes(log, regras["obrigatorios"]!)
                .Concat((log?["bilhetes"] as JsonArray ?? new JsonArray()).SelectMany((b, i) => Faltantes(b, regras["bilhete"] ?? new JsonArray()).Select(c => $"bilhetes[{i}].{c}")))
                .Select(c => new JsonObject { ["codigo"] = "1", ["descricao"] = $"Campo obrigatório não informado: {c}" })
                .ToList();
            if ((int?)log?["idLog"] != (int)regras["idLog"]!)
                erros.Add(new JsonObject { ["codigo"] = "2", ["descricao"] = $"idLog deve ser {regras["idLog"]}" });
            if (erros.Count > 0)
            {
                var recusa = new JsonObject { ["codigo"] = 400, ["mensagem"] = "Log recusado", ["idTransacao"] = null, ["erros"] = new JsonArray(erros.ToArray()) };
                state.Post("antt/recusados", new JsonObject { ["tipo"] = tipo, ["log"] = log, ["resposta"] = recusa.DeepClone() });
                return Results.Json(recusa, statusCode: 400);
            }

            // A log already received (the same device id) gets its transaction again.
            var id = (string)log!["idLogDispositivo"]!;
            string transacao;
            lock (regras)
            {
                var recebido = state.PostedOf("antt/" + tipo).FirstOrDefault(r => (string)r["idLogDispositivo"]! == id);
                transacao = (string?)recebido?["idTransacao"] ?? Guid.NewGuid().ToString("N");
                if (recebido == null)
                {
                    log["idTransacao"] = transacao;
                    state.Post("antt/" + tipo, log);
                }
            }
            return Results.Json(new JsonObject { ["codigo"] = 0, ["mensagem"] = "Log inserido com sucesso", ["idTransacao"] = transacao, ["erros"] = new JsonArray() });
        });
    }

    /// <summary>The required fields the object lacks (absent, null or an empty text or list).</summary>
    private static IEnumerable<string> Faltantes(JsonNode? objeto, JsonNode campos) =>
        campos.AsArray().Select(c => (string)c!).Where(c => objeto?[c] switch
        {
            null => true,
            JsonValue v when v.TryGetValue(out string? texto) => string.IsNullOrWhiteSpace(texto),
            JsonArray a => a.Count == 0,
            _ => false
        });
}
