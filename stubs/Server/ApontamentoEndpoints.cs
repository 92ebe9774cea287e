// Stand-in for the company server's macro API (activity recording): the macro trees of data/apontamento.json,
// the packets and write-off batches the app posts, and the server queries of a field, answered from the
// known values of data/apontamento.json.
using System.Text.Json.Nodes;

namespace Dalnolia.Server;

public static class ApontamentoEndpoints
{
    public static void Map(WebApplication app, ServerState state)
    {
        const string api = "/mobile/macro/api/v1";
        JsonArray Arvores() => state.Data("apontamento")["Arvores"].AsArray();

        app.MapGet(api + "/Arvore", () => Results.Json(Arvores().DeepClone()));

        app.MapGet(api + "/Arvore/{operacao:int}", (int operacao) =>
        {
            var arvore = Arvores().FirstOrDefault(a => (int)a["CodigoOperacao"] == operacao);
            return arvore == null ? Results.NotFound() : Results.Json(arvore.DeepClone());
        });

        app.MapPost(api + "/Apontamento", async (HttpRequest request) =>
        {
            state.Post("apontamento", await JsonNode.ParseAsync(request.Body));
            return Results.Ok();
        });

        app.MapPost(api + "/Baixa/EnvioBaixa", async (HttpRequest request) =>
        {
            state.Post("baixa", await JsonNode.ParseAsync(request.Body));
            return Results.Ok();
        });

        // The queried value is the packet's field at IdCampo; the tree is known by its version and crc.
        app.MapPost(api + "/Consulta", async (HttpRequest request) =>
        {
            var consulta = await JsonNode.ParseAsync(request.Body);
            state.Post("consulta", consulta);
            var idCampo = (string)consulta["IdCampo"];
            var valor = (string)consulta["ListaCampos"].AsArray().LastOrDefault(c => (string)c["IdCampo"] == idCampo)?["ValorCampo"];
            var operacao = (int?)Arvores().FirstOrDefault(a => (string)a["Versao"] == (string)consulta["VersaoArvore"]
                                                             && (int)a["Crc"] == (int)consulta["Crc"])?["CodigoOperacao"];
            var conhecido = state.Data("apontamento")["Consultas"].AsArray().FirstOrDefault(c =>
                (int)c["CodigoOperacao"] == operacao && (string)c["IdCampo"] == idCampo && (string)c["Valor"] == valor);
            return Results.Json(new JsonObject
            {
                ["Id"] = (string)consulta["Id"],
                ["Campo"] = idCampo,
                ["Retorno"] = (string)conhecido?["Retorno"],
                ["Valido"] = conhecido != null
            });
        });
    }
}
