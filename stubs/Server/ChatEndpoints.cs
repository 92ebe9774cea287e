// Stand-in for the company server's chat API (ChatWeb): the alerts and quick replies of data/chat.json, the
// chats the app posts, and the messages addressed to each driver (from the central in data/chat.json, and
// what other drivers posted to the groups the driver is in), each delivered once.
using System.Text.Json.Nodes;

namespace Dalnolia.Server;

public static class ChatEndpoints
{
    public static void Map(WebApplication app, ServerState state)
    {
        var entregues = new HashSet<string>();

        app.MapGet("/mobile/api/ChatWeb/v1/AlertaMensagem", () => Results.Json(new JsonObject
        {
            ["Alertas"] = state.Data("chat")["Alertas"].DeepClone(),
            ["Mensagens"] = state.Data("chat")["RespostasRapidas"].DeepClone()
        }));

        app.MapPost("/mobile/api/ChatWeb/v1/Mensagem", async (HttpRequest request) =>
        {
            state.Post("chat", await JsonNode.ParseAsync(request.Body));
            return Results.Json(200);
        });

        app.MapGet("/mobile/api/ChatWeb/v1/Mensagem/{idMotorista}", (string idMotorista) =>
        {
            var data = state.Data("chat");
            var grupos = data["Grupos"].AsArray()
                .Where(g => g["Motoristas"].AsArray().Any(m => (string)m == idMotorista))
                .ToDictionary(g => (long)g["Id"], g => (string)g["Descricao"]);
            var remetentes = data["Remetentes"].AsArray().ToDictionary(r => (string)r["Id"], r => r.DeepClone());

            // (group id or null for the driver's own chat, message) in arrival order; a re-posted key replaces the earlier.
            var mensagens = data["Mensagens"].AsArray()
                .Where(m => (string)m["Para"] == idMotorista || m["Grupo"] != null && grupos.ContainsKey((long)m["Grupo"]))
                .Select(m => ((long?)m["Grupo"], m)).ToList();
            foreach (var post in state.PostedOf("chat"))
            {
                foreach (var r in post["Remetentes"]?.AsArray() ?? new JsonArray())
                    remetentes[(string)r["Id"]] = r.DeepClone();
                foreach (var chat in post["Chats"].AsArray().Where(c => (string)c["Tipo"] == "grupo" && grupos.ContainsKey((long)c["Info"]["Id"])))
                    foreach (var m in chat["Mensagens"].AsArray().Where(m => (string)m["IdRemetente"] != idMotorista))
                    {
                        mensagens.RemoveAll(x => (string)x.Item2["Chave"] == (string)m["Chave"]);
                        mensagens.Add(((long)chat["Info"]["Id"], m));
                    }
            }

            lock (entregues)
                mensagens = mensagens.Where(x => entregues.Add(idMotorista + "|" + (string)x.Item2["Chave"])).ToList();

            var chats = mensagens.GroupBy(x => x.Item1).Select(g => new JsonObject
            {
                ["Id"] = g.Key == null ? "individual-" + idMotorista : "grupo-" + g.Key,
                ["Tipo"] = g.Key == null ? "individual" : "grupo",
                ["Info"] = g.Key == null ? null : new JsonObject { ["Id"] = g.Key, ["Descricao"] = grupos[g.Key.Value] },
                ["Mensagens"] = new JsonArray(g.Select(x => (JsonNode)new JsonObject
                {
                    ["Chave"] = (string)x.Item2["Chave"],
                    ["Conteudo"] = (string)x.Item2["Conteudo"],
                    ["IdRemetente"] = (string)x.Item2["IdRemetente"],
                    ["Icone"] = (string)x.Item2["Icone"],
                    ["Tipo"] = "entrada",
                    ["DataHora"] = (string)x.Item2["DataHora"],
                    ["Prioridade"] = (string)x.Item2["Prioridade"],
                    ["Estado"] = "nova"
                }).ToArray())
            });
            return Results.Json(new JsonObject
            {
                ["Remetentes"] = new JsonArray(mensagens.Select(x => (string)x.Item2["IdRemetente"]).Distinct()
                    .Where(remetentes.ContainsKey).Select(id => remetentes[id].DeepClone()).ToArray()),
                ["Chats"] = new JsonArray(chats.Select(c => (JsonNode)c).ToArray())
            });
        });
    }
}
