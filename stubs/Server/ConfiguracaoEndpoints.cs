// Stand-in for the company server's setup API (opassist v1 and navegador): companies, vehicles, drivers,
// operations and vinculações of data/configuracao.json, and what the app posts (registered devices, push
// tokens, AVL links, driver sessions opened and finished per driver and tablet). A device is known by its
// Authorization header (the device id).
using System.Text.Json.Nodes;

namespace Dalnolia.Server;

public static class ConfiguracaoEndpoints
{
    public static void Map(WebApplication app, ServerState state)
    {
        const string v1 = "/mobile/opassist/api/v1";
        JsonNode Data(string list) => state.Data("configuracao")[list];
        IEnumerable<JsonNode> DaEmpresa(string list, string cnpj) => Data(list).AsArray().Where(n => (string)n["Cnpj"] == cnpj);
        string Dispositivo(HttpRequest r) => r.Headers.Authorization.ToString();
        // The company the device was last registered to, or null.
        string EmpresaDo(HttpRequest r) =>
            (string)state.PostedOf("dispositivo").LastOrDefault(d => (string)d["Dispositivo"] == Dispositivo(r))?["Cnpj"];
        var anttUrl = Environment.GetEnvironmentVariable("DALNOLIA_ANTT_URL") ?? $"{state.BaseUrl}/antt/";

        app.MapGet(v1 + "/Ping", () => Results.Json(new JsonArray(Data("Servicos").AsArray()
            .Select((s, i) => (JsonNode)new JsonObject { ["Id"] = (i + 1).ToString(), ["Servico"] = (string)s, ["Resposta"] = "ok" }).ToArray())));

        app.MapPost(v1 + "/CadastroDispositivo", async (HttpRequest request) =>
        {
            var cnpj = (string)(await JsonNode.ParseAsync(request.Body))?["cnpj"];
            if (!DaEmpresa("Empresas", cnpj).Any())
                return Results.NotFound("Empresa não cadastrada: " + cnpj);
            state.Post("dispositivo", new JsonObject { ["Dispositivo"] = Dispositivo(request), ["Cnpj"] = cnpj, ["AppType"] = request.Headers["X-App-Type"].ToString() });
            return Results.Ok();
        });

        // A registered device gets its company's operations; an unregistered one only through the AVL
        // ("Full"), which downloads first and registers after, and then gets every operation.
        app.MapGet(v1 + "/Configuracao", (HttpRequest request) =>
        {
            var cnpj = EmpresaDo(request);
            if (cnpj == null && request.Headers["X-App-Type"] != "Full")
                return Results.Text("Dispositivo não cadastrado", statusCode: 401);
            var operacoes = Data("Operacoes").AsArray().Where(o => cnpj == null || (string)o["Cnpj"] == cnpj).Select(o => o.DeepClone()).ToArray();
            foreach (var flags in operacoes.SelectMany(o => o["Aplicacoes"].AsArray()).Select(a => a["Configuracoes"].AsObject()))
                if (flags.ContainsKey("EDS"))
                    flags["EDS"] = anttUrl;
            return Results.Json(new JsonArray(operacoes));
        });

        app.MapGet(v1 + "/Veiculo/{cnpj}", (string cnpj) => Results.Json(new JsonArray(DaEmpresa("Veiculos", cnpj).Select(v => v.DeepClone()).ToArray())));

        app.MapGet(v1 + "/Motorista/{cnpj}", (string cnpj) => Results.Json(new JsonArray(DaEmpresa("Motoristas", cnpj).Select(m => m.DeepClone()).ToArray())));

        app.MapGet("/navegador/api/Vinculacao/{cnpj}", (string cnpj) => Results.Json(new JsonArray(DaEmpresa("Vinculacoes", cnpj).Select(v => v.DeepClone()).ToArray())));

        app.MapGet("/navegador/api/Vinculacao/{cnpj}/Contingencias", (string cnpj) => Results.Json(new JsonArray(DaEmpresa("Contingencias", cnpj).Select(c => c.DeepClone()).ToArray())));

        app.MapPost(v1 + "/RegistroGoogle", async (HttpRequest request) =>
        {
            state.Post("tokenPush", new JsonObject { ["Dispositivo"] = Dispositivo(request), ["Token"] = (string)(await JsonNode.ParseAsync(request.Body))?["token_push"] });
            return Results.Ok();
        });

        app.MapPost(v1 + "/Registro", (HttpRequest request) =>
        {
            if (EmpresaDo(request) == null)
                return Results.Text("Dispositivo não cadastrado", statusCode: 400);
            state.Post("registroAvl", new JsonObject { ["Dispositivo"] = Dispositivo(request) });
            return Results.Ok();
        });

        // Session starts and ends are kept with their driver and tablet (TabletId) and timed here, the body
        // having no time. The answer is the driver's record.
        async Task<IResult> Sessao(HttpRequest request, string kind)
        {
            var body = (await JsonNode.ParseAsync(request.Body)).AsObject();
            body["Dispositivo"] = Dispositivo(request);
            body["Hora"] = DateTimeOffset.Now.ToString("o");
            state.Post(kind, body);
            var motorista = DaEmpresa("Motoristas", EmpresaDo(request)).FirstOrDefault(m => (string)m["Matricula"] == (string)body["MatriculaMotorista"]);
            return motorista == null ? Results.NotFound("Motorista não encontrado")
                : Results.Json(new JsonObject { ["Identificador"] = (string)motorista["Matricula"], ["Nome"] = (string)motorista["Nome"], ["Cpf"] = (string)motorista["Cpf"] });
        }

        app.MapPost(v1 + "/Sessao", (HttpRequest request) => Sessao(request, "sessao"));
        app.MapPost(v1 + "/FimSessao", (HttpRequest request) => Sessao(request, "fimSessao"));
    }
}
