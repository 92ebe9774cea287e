// Stand-in for the company server's trip-summary API (Resumo): each vehicle's trip sheets (FCVs) of the day,
// built from data/resumo.json (lines, terminals, links with their itineraries, the vehicle's shifts), and where
// the bus is, computed from the time of the request and the vehicle's delay (AtrasoMinutos).
using System.Globalization;
using System.Text.Json.Nodes;

namespace Dalnolia.Server;

public static class ResumoEndpoints
{
    private const string Rota = "/api/Resumo/v1/fcv/veiculos/{veiculo}";

    /// <summary>A terminal of a sheet: the bus arrives at Hora and leaves at once by Enlace.</summary>
    private record Parada(long Codigo, DateTime Hora, JsonNode Terminal, JsonNode Enlace);

    private record Folha(long Codigo, JsonNode Jornada, JsonNode Linha, List<Parada> Paradas);

    public static void Map(WebApplication app, ServerState state)
    {
        app.MapGet(Rota, (string veiculo, string fcvsAtuais) =>
        {
            var dadosVeiculo = Veiculo(state, veiculo);
            if (dadosVeiculo == null)
                return Results.NotFound();
            var folhas = Folhas(state, dadosVeiculo);
            var atuais = (fcvsAtuais ?? "").Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(long.Parse).ToList();
            var novas = folhas.Where(f => !atuais.Contains(f.Codigo)).ToList();
            return Results.Json(new JsonObject
            {
                ["IdVeiculo"] = veiculo,
                ["FCVsRemover"] = Lista(atuais.Where(c => folhas.All(f => f.Codigo != c)).Select(c => (JsonNode)c)),
                ["FCVs"] = Lista(novas.Select(f => FCV(f, veiculo, dadosVeiculo))),
                ["Linhas"] = Lista(novas.Select(f => f.Linha).Distinct().Select(Linha))
            });
        });

        app.MapGet(Rota + "/trocafcvenlace", (string veiculo) =>
        {
            var (folha, indice) = Posicao(state, veiculo);
            return folha == null
                ? Results.NotFound()
                : Results.Json(new JsonObject { ["CodigoFCVAtual"] = folha.Codigo, ["CodigoTerminalAtual"] = folha.Paradas[indice].Codigo });
        });

        app.MapGet(Rota + "/previsaochegada", (string veiculo) =>
        {
            var (folha, indice) = Posicao(state, veiculo);
            if (folha == null || indice == folha.Paradas.Count - 1)
                return Results.NotFound();
            var atraso = Atraso(Veiculo(state, veiculo));
            var (saida, chegada) = (folha.Paradas[indice], folha.Paradas[indice + 1]);
            var percorrido = (DateTime.Now.AddMinutes(-atraso) - saida.Hora) / (chegada.Hora - saida.Hora);
            return Results.Json(new JsonObject
            {
                ["DataHoraPrevisaoChegada"] = Data(chegada.Hora.AddMinutes(atraso)),
                ["InconformidadePrevisaoChegada"] = atraso > (int)saida.Enlace["ToleranciaChegadaAtrasada"] ||
                                                    -atraso > (int)saida.Enlace["ToleranciaChegadaAdiantada"],
                ["DistanciaPercentual"] = Math.Round(100 * Math.Clamp(1 - percorrido, 0, 1), 1)
            });
        });

        app.MapGet(Rota + "/{matricula}/mediaskm", (string veiculo, string matricula) =>
        {
            var dadosVeiculo = Veiculo(state, veiculo);
            var media = dadosVeiculo?["Medias"]?[matricula];
            return media == null
                ? Results.NotFound()
                : Results.Json(new JsonObject { ["SuaMedia"] = media.DeepClone(), ["MediaLinha"] = dadosVeiculo["MediaLinha"].DeepClone() });
        });
    }

    private static JsonNode Veiculo(ServerState state, string veiculo) => state.Data("resumo")["Veiculos"][veiculo];

    private static double Atraso(JsonNode veiculo) => (double?)veiculo["AtrasoMinutos"] ?? 0;

    /// <summary>
    /// Today's sheets of the vehicle: each shift's trips spread evenly from its start to its end, each trip
    /// by the link leaving the terminal reached, so the sheet's terminals alternate along the line.
    /// </summary>
    private static List<Folha> Folhas(ServerState state, JsonNode veiculo)
    {
        var dia = DateTime.Today;
        return veiculo["Jornadas"].AsArray().Select((jornada, n) =>
        {
            var linha = state.Data("resumo")["Linhas"].AsArray().First(l => (long)l["Codigo"] == (long)jornada["Linha"]);
            var codigo = long.Parse(dia.ToString("yyyyMMdd")) * 10 + n + 1;
            var inicio = dia + TimeSpan.Parse((string)jornada["Inicio"]);
            var minutos = (dia + TimeSpan.Parse((string)jornada["Fim"]) - inicio).TotalMinutes;
            var viagens = (int)jornada["Viagens"];
            var enlace = linha["Enlaces"].AsArray().First(e => (long)e["Codigo"] == (long)jornada["PrimeiroEnlace"]);
            var paradas = new List<Parada>();
            for (var i = 0; i <= viagens; i++)
            {
                var terminal = linha["Terminais"].AsArray().First(t => (long)t["Codigo"] == (long)enlace["TerminalInicio"]);
                paradas.Add(new Parada(codigo * 100 + i + 1, inicio.AddMinutes(Math.Floor(i * minutos / viagens)), terminal, enlace));
                enlace = linha["Enlaces"].AsArray().First(e => (long)e["TerminalInicio"] == (long)enlace["TerminalFim"]);
            }
            return new Folha(codigo, jornada, linha, paradas);
        }).ToList();
    }

    /// <summary>The sheet being run and the index of the terminal the bus last left (the first before the
    /// sheet starts, the last once the day is over), the bus running AtrasoMinutos behind its plan.</summary>
    private static (Folha, int) Posicao(ServerState state, string veiculo)
    {
        var dadosVeiculo = Veiculo(state, veiculo);
        var folhas = dadosVeiculo == null ? new List<Folha>() : Folhas(state, dadosVeiculo);
        if (folhas.Count == 0)
            return (null, 0);
        var hora = DateTime.Now.AddMinutes(-Atraso(dadosVeiculo));
        var folha = folhas.FirstOrDefault(f => hora < f.Paradas[^1].Hora) ?? folhas[^1];
        return (folha, Math.Max(0, folha.Paradas.FindLastIndex(p => p.Hora <= hora)));
    }

    private static JsonObject FCV(Folha folha, string veiculo, JsonNode dadosVeiculo)
    {
        var paradas = folha.Paradas;
        var hora = DateTime.Now.AddMinutes(-Atraso(dadosVeiculo));
        var realizadas = paradas.Skip(1).Count(p => p.Hora <= hora);
        return new JsonObject
        {
            ["IdVeiculo"] = veiculo,
            ["Codigo"] = folha.Codigo,
            ["IdentificadorLinha"] = (string)folha.Linha["Identificador"],
            ["IdentificadorTabela"] = (string)folha.Jornada["Tabela"],
            ["IdentificadorJornada"] = (string)folha.Jornada["Jornada"],
            ["DataExecucao"] = Data(paradas[0].Hora.Date),
            ["DataHoraAtivacao"] = Data(paradas[0].Hora),
            ["Viagens"] = paradas.Count - 1,
            ["TipoVeiculo"] = (string)dadosVeiculo["TipoVeiculo"],
            ["DataHoraInicio"] = Data(paradas[0].Hora),
            ["CodigoLinha"] = (long)folha.Linha["Codigo"],
            ["DataHoraFimRealizado"] = Data(realizadas == paradas.Count - 1 ? paradas[^1].Hora.AddMinutes(Atraso(dadosVeiculo)) : DateTime.MinValue),
            ["DataHoraFimPrevisto"] = Data(paradas[^1].Hora),
            ["ViagensPrevistasReal"] = paradas.Count - 1,
            ["ViagensRealizadas"] = realizadas,
            ["Terminais"] = Tabela(new[]
                {
                    "Codigo", "HoraPrevistaChegada", "HoraPrevistaSaida", "DescricaoTerminal", "IdentificadorTerminal",
                    "IdentificadorProximoTerminal", "CodigoGrupoEntidade", "IdentificadorItinerario", "CodigoLinha",
                    "DescricaoLinha", "IdentificadorLinha", "Distancia", "CodigoEnlace", "Latitude", "Longitude"
                },
                paradas.Select(p => new JsonNode[]
                {
                    p.Codigo, Data(p.Hora), Data(p.Hora), (string)p.Terminal["Descricao"], (string)p.Terminal["Identificador"],
                    Terminal(folha.Linha, p.Enlace["TerminalFim"])["Identificador"].DeepClone(), (long)p.Terminal["GrupoEntidade"],
                    (string)p.Enlace["Identificador"], (long)folha.Linha["Codigo"], (string)folha.Linha["Descricao"],
                    (string)folha.Linha["Identificador"], (int)Percurso(p.Enlace["Itinerario"])[^1].Distancia, (long)p.Enlace["Codigo"],
                    (double)p.Terminal["Latitude"], (double)p.Terminal["Longitude"]
                })),
            ["PercPrevisoes"] = Lista(paradas.SkipLast(1).Select((p, i) =>
            {
                var chegada = paradas[i + 1];
                var segundos = (int)(chegada.Hora - p.Hora).TotalSeconds;
                var percurso = Percurso(p.Enlace["Itinerario"]);
                return new JsonObject
                {
                    ["Codigo"] = p.Codigo,
                    ["IdLinha"] = (string)folha.Linha["Identificador"],
                    ["IdTabela"] = (string)folha.Jornada["Tabela"],
                    ["IdJornada"] = (string)folha.Jornada["Jornada"],
                    ["CodigoEnlace"] = (long)p.Enlace["Codigo"],
                    ["EnlaceOrigemGrupo"] = (long)p.Terminal["GrupoEntidade"],
                    ["EnlaceDestinoGrupo"] = (long)chegada.Terminal["GrupoEntidade"],
                    ["EnlaceIdentificador"] = (string)p.Enlace["Identificador"],
                    ["TermOrigemHoraSaidaPrev"] = p.Hora.ToString("HH:mm:00"),
                    ["TermDestinoHoraChegadaPrev"] = chegada.Hora.ToString("HH:mm:00"),
                    ["TempoUltimoUtilizado"] = segundos,
                    // The time at each point of the link, in proportion to the distance run.
                    ["Previsoes"] = Tabela(new[] { "Codigo", "CodigoLinhasFCVs", "CodigoEnlace", "DistanciaPercentual", "Tempo", "Hora" },
                        percurso.Select((ponto, n) =>
                        {
                            var tempo = (int)(segundos * ponto.Distancia / percurso[^1].Distancia);
                            return new JsonNode[]
                            {
                                p.Codigo * 100 + n + 1, folha.Codigo, (long)p.Enlace["Codigo"], ponto.Percentual, tempo,
                                p.Hora.AddSeconds(tempo).ToString("HH:mm:ss")
                            };
                        }))
                };
            }))
        };
    }

    private static JsonObject Linha(JsonNode linha) => new()
    {
        ["Codigo"] = (long)linha["Codigo"],
        ["Descricao"] = (string)linha["Descricao"],
        ["Identificador"] = (string)linha["Identificador"],
        ["Enlaces"] = Lista(linha["Enlaces"].AsArray().Select(enlace =>
        {
            var codigo = (long)enlace["Codigo"];
            var percurso = Percurso(enlace["Itinerario"]);
            string[] colunasPontos = { "Codigo", "Latitude", "Longitude", "Distancia", "DistanciaPercentual", "Sequencia", "CalculaTempo" };
            JsonNode[] Ponto(long codigoPonto, (double Lat, double Lon, double Distancia, double Percentual) p, int n) =>
                new JsonNode[] { codigoPonto, p.Lat, p.Lon, (int)p.Distancia, p.Percentual, n + 1, true };
            return new JsonObject
            {
                ["Codigo"] = codigo,
                ["CodigoLinha"] = (long)linha["Codigo"],
                ["CodigoTerminalInicio"] = (long)enlace["TerminalInicio"],
                ["CodigoTerminalFim"] = (long)enlace["TerminalFim"],
                ["Identificador"] = (string)enlace["Identificador"],
                ["Descricao"] = (string)enlace["Descricao"],
                ["DistanciaTotalMetros"] = (int)percurso[^1].Distancia,
                ["ToleranciaChegadaAdiantada"] = (int)enlace["ToleranciaChegadaAdiantada"],
                ["ToleranciaChegadaAtrasada"] = (int)enlace["ToleranciaChegadaAtrasada"],
                ["Itinerarios"] = Tabela(colunasPontos.Append("CodigoEnlace").ToArray(),
                    percurso.Select((p, n) => Ponto(codigo * 100 + n + 1, p, n).Append((JsonNode)codigo).ToArray())),
                ["Desvios"] = Lista(enlace["Desvios"].AsArray().Select(desvio =>
                {
                    var (codigoDesvio, inicial) = ((long)desvio["Codigo"], (int)desvio["PontoInicial"]);
                    var pontos = Percurso(desvio["Pontos"], enlace["Itinerario"][inicial], percurso[inicial].Distancia, percurso[^1].Distancia);
                    return new JsonObject
                    {
                        ["Codigo"] = codigoDesvio,
                        ["CodigoEnlace"] = codigo,
                        ["CodigoPontoInicial"] = codigo * 100 + inicial + 1,
                        ["CodigoPontoFinal"] = codigo * 100 + (int)desvio["PontoFinal"] + 1,
                        ["Pontos"] = Tabela(colunasPontos.Append("CodigoDesvio").ToArray(),
                            pontos.Skip(1).Select((p, n) => Ponto(codigoDesvio * 100 + n + 1, p, n).Append((JsonNode)codigoDesvio).ToArray()))
                    };
                })),
                ["PontosDeOnibus"] = Tabela(new[] { "Codigo", "CodigoEnlace", "Descricao", "Sequencia", "Distancia", "DistanciaPercentual" },
                    enlace["PontosDeOnibus"].AsArray().Select((parada, n) =>
                    {
                        var p = percurso[(int)parada["Ponto"]];
                        return new JsonNode[] { (long)parada["Codigo"], codigo, (string)parada["Descricao"], n + 1, (int)p.Distancia, (int)p.Percentual };
                    }))
            };
        }))
    };

    private static JsonNode Terminal(JsonNode linha, JsonNode codigo) =>
        linha["Terminais"].AsArray().First(t => (long)t["Codigo"] == (long)codigo);

    /// <summary>
    /// The points [lat, lon] with the distance run from the link's start (metres) and the share of the link
    /// still ahead (100 at the origin, 0 at the destination). A detour's points start from the link's point
    /// where it leaves, already `inicio` metres along a link `total` metres long.
    /// </summary>
    private static List<(double Lat, double Lon, double Distancia, double Percentual)> Percurso(JsonNode pontos,
        JsonNode partida = null, double inicio = 0, double total = 0)
    {
        var coordenadas = (partida == null ? pontos.AsArray() : pontos.AsArray().Prepend(partida))
            .Select(p => ((double)p[0], (double)p[1])).ToList();
        var distancias = new List<double> { inicio };
        for (var i = 1; i < coordenadas.Count; i++)
            distancias.Add(distancias[^1] + Metros(coordenadas[i - 1], coordenadas[i]));
        if (total == 0)
            total = distancias[^1];
        return coordenadas.Select((c, i) => (c.Item1, c.Item2, distancias[i], Math.Round(100 * Math.Max(0, 1 - distancias[i] / total), 2))).ToList();
    }

    private static double Metros((double Lat, double Lon) a, (double Lat, double Lon) b)
    {
        double Rad(double graus) => graus * Math.PI / 180;
        var h = Math.Pow(Math.Sin(Rad(b.Lat - a.Lat) / 2), 2) +
                Math.Cos(Rad(a.Lat)) * Math.Cos(Rad(b.Lat)) * Math.Pow(Math.Sin(Rad(b.Lon - a.Lon) / 2), 2);
        return 6371000 * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
    }

    /// <summary>A table as the app reads it: column names equal to its properties, one row per object.</summary>
    private static JsonObject Tabela(string[] colunas, IEnumerable<JsonNode[]> linhas) => new()
    {
        ["Colunas"] = Lista(colunas.Select(c => (JsonNode)c)),
        ["Linhas"] = Lista(linhas.Select(l => (JsonNode)new JsonArray(l)))
    };

    private static JsonArray Lista(IEnumerable<JsonNode> itens) => new(itens.ToArray());

    /// <summary>Local time with no offset, as the app expects.</summary>
    private static string Data(DateTime hora) => hora.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
}
