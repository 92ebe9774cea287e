/*
 * Keeps tickets (Bilhete) and boardings (Embarque) in a local Realm database, scoped to the
 * programações of the session: the trips in execution plus the ones being edited. Each programação
 * is turned into line identifiers (CodigoAntt + service type code, left-padded with '0' to 8
 * characters), and these identifiers filter tickets when listing, counting, downloading, reading
 * barcodes and entering tickets by hand. A ticket counts as boarded while an Embarque references
 * it: boarding adds one and alighting removes it. LoadBilhetesFromServer fetches tickets per line,
 * upserts them, and saves each line's latest emission time in the session so that the next
 * requests can pass it. Every database access runs under __lockObj, using an instance from
 * GetRealmInstance that is disposed when the block ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using Realms;
using Xamarin.Forms.Internals;

namespace Dalnolia.Mobile.Triip
{
    //Serviço responsável por obter BilheteWrapper, embarcar bilhete e receber dados do servidor
    public class BilheteService : BaseService, IBilheteService
    {
        /// <summary>
        /// The session gives the base its IpPorta and holds the trip state every method reads:
        /// running trips, edited programações, trip date and per-line update dates.
        /// </summary>
        private readonly ISessionService _sessionService;

        public BilheteService(ISessionService sessionService) : base(sessionService.IpPorta)
        {
            _sessionService = sessionService;
        }

        //Retorna os bilhetes para embarcar e desembarcar
        public IEnumerable<BilheteWrapper> GetBilhetes(TipoBilhete tipoBilhete)
        {
            lock (__lockObj)
            using (var realm = GetRealmInstance())
            {
               
                // Line identifiers come from both the edited programações and the running trips,
                // so the list covers every line the bus is working.
                var linhasProgramacao = GetIdentificadorLinha(realm, GetProgramacoes());//Identificador de linha é composto pelo ANTT + CODIGO_TIPO_SERVICO
                var bilhetes = new List<BilheteWrapper>();

                // A lazy query over all boardings, re-evaluated inside each line's filter below.
                var embarques = realm.All<Embarque>().AsEnumerable();
                foreach (var linha in linhasProgramacao)
                {
                    IEnumerable<Bilhete> bilheteDb = null;

                    switch (tipoBilhete)
                    {
                        case TipoBilhete.Embarque:

                            //Verifica quais bilhetes da linha da viagem ainda não foram embarcados
                            var bilhetesEmbarcados = embarques.Select(s=>s.Bilhete.Codigo);
                            // A ticket of this line is offered for boarding only if no Embarque
                            // holds its Codigo; e.g. tickets A, B, C with B boarded yields A and
                            // C.
                            bilheteDb = realm.All<Bilhete>().Where(w=>w.Linha==linha).AsEnumerable().Where(w=>!bilhetesEmbarcados.Contains(w.Codigo));
                            break;
                        case TipoBilhete.Desembarque:

                            //Apenas ostra os bilhetes que estão embarcados no ônibus para desembarque
                            bilheteDb = embarques.Where(w=>w.Bilhete.Linha==linha).AsEnumerable().Select(s=>s.Bilhete);
                            break;
                    }

                    // The wrapper carries the ticket number as Codigo and the database key as Id,
                    // which the boarding and alighting methods expect back; a null name becomes an
                    // empty string.
                    bilhetes.AddRange(bilheteDb.AsEnumerable().Select(s => new BilheteWrapper()
                    {
                        Codigo = s.NumBilheteEmbarque,
                        Id = s.Codigo,
                        Nome = s.NomePassageiro ?? String.Empty,
                        Poltrona = s.Poltrona
                    }));
                }

                // The items were already copied into the in-memory list, so the deferred sort
                // still works after the realm is disposed.
                return bilhetes.OrderBy(o => o.Nome);
            }
        }

        //Obtém qunatidade de bilhetes acumulados na memória
        public ResumoEmarqueWrapper GetResumo()
        {
            lock (__lockObj)
            using (var realm = GetRealmInstance())
            {
                var programacoes = new List<string>();
                // Either source may be null or empty; both are merged, then de-duplicated below.
                if (_sessionService.ViagemEmExecucao?.Any() ?? false)
                    programacoes.AddRange(_sessionService.ViagemEmExecucao.SelectMany(s=>s.Programacoes));
                if (_sessionService.ProgramacoesEmEdicaoCodigo?.Any() ?? false)
                    programacoes.AddRange(_sessionService.ProgramacoesEmEdicaoCodigo);

                var linhasProgramacao = GetIdentificadorLinha(realm, programacoes.Distinct().ToArray()); //Identificador de linha é composto pelo ANTT + TIPO_SERVICO

                var totalEmb = 0;
                var totalPass = 0;
                foreach (var linha in linhasProgramacao)
                {
                    // Passagens counts every stored ticket of the line and Embarques counts the
                    // boardings whose ticket is on the line; e.g. 10 tickets with 3 boarded gives
                    // "3 Embarques" and "10 Passagens".
                    totalPass += realm.All<Bilhete>().Where(w=>w.Linha == linha).AsEnumerable().Count();
                    totalEmb += realm.All<Embarque>().AsEnumerable().Count(w=>w.Bilhete.Linha == linha);
                }

                // Shows the latest DataAtualizacao over all lines, formatted dd/MM/yyyy HH:mm, or
                // a fixed text when no line has been updated yet.
                var dtMaiorAtualizacao = _sessionService?.BilheteAtualizado?.Any() == true ? $"{Dalnolia.Mobile.Triip.Resource.UltimaAtualizacao} {_sessionService.BilheteAtualizado.Max(w=>w.DataAtualizacao).ToString("dd/MM/yyyy HH:mm")}" : "Sem bilhetes atualizados";
                return new ResumoEmarqueWrapper
                {
                    Embarques = $"{totalEmb} {Dalnolia.Mobile.Triip.Resource.Embarques}",
                    Passagens = $"{totalPass} {Dalnolia.Mobile.Triip.Resource.Passagens}",
                    TipoResumo = _sessionService.TipoResumo,
                    UltimaAtualizacao = dtMaiorAtualizacao,
                };
            }
        }
        
        //Obtém os identificadores das linhas que referência cada programação, que se trata da concatenação do ANTT + TIPO_SERVICO
        private string[] GetIdentificadorLinha(Realm realm, string[] programacoes)
        {
            var linhas = new List<string>();
            // Each programação yields one identifier per service type of its Servico; e.g.
            // CodigoAntt "1234" with types "56" and "57" gives "00123456" and "00123457".
            foreach (var item in programacoes)
            {
                // Looked up by primary key; a code with no matching programação makes the next
                // line throw.
                var programacao = realm.Find<Programacao>(item);
                foreach(var tipoServico in programacao.Servico.TiposServico)
                    linhas.Add((programacao.Servico.Linha.CodigoAntt + tipoServico.Codigo).PadLeft(8,'0'));
            }
            return linhas.ToArray();
        }

        //Obtém os identificadores das linhas que referência cada programação, que se trata da concatenação do ANTT + TIPO_SERVICO
        private string[] GetIdentificadorLinha(string [] programacoes)
        {
            // Overload for callers that hold no realm; it takes the lock and opens its own
            // instance.
            lock (__lockObj)
            using (var realm = GetRealmInstance())
            {
                return GetIdentificadorLinha(realm, programacoes);
            }
        }

        //Obtém as programacoes iniciadas e em edição, para que bilhetes pertencente a essas linhas seja atualizados
        private string[] GetProgramacoes()
        {
            // With no running trip, the edited array is returned as is.
            var programacoes = _sessionService.ProgramacoesEmEdicaoCodigo;
            if (_sessionService.ViagemEmExecucao?.Any() ?? false)
                programacoes=programacoes.Concat(_sessionService.ViagemEmExecucao.SelectMany(s=>s.Programacoes)).ToArray();
            return programacoes;
        }

        //Carraga bilhetes sob demanda do servidor dependendo das viagens em execução
        public async Task LoadBilhetesFromServer()
        {
            //Carrega todos os ViagemEmExecucao para atualizar os bilhetes. Inclui também a programação em edição 
            var viagens = new List<ViagemEmExecucao>();
            // Edited programações are wrapped as one extra trip carrying the session's
            // DataHoraViagem, so every request below has a trip date.
            if (_sessionService.ViagemEmExecucao?.Any() ?? false)
                viagens.AddRange(_sessionService.ViagemEmExecucao);
            if (_sessionService.ProgramacoesEmEdicaoCodigo?.Any() ?? false)
                viagens.Add(new ViagemEmExecucao
                {
                    DataHoraViagem = _sessionService.DataHoraViagem,
                    Programacoes = _sessionService.ProgramacoesEmEdicaoCodigo
                });

            var programacoes = GetProgramacoes();
            var linhasProgramacao = GetIdentificadorLinha(programacoes); //Identificador de linha é composto pelo ANTT + TIPO_SERVICO

            var tasksList = new List<Task<ApiDataResponse<BilheteResponse>>>();

            //Realiza chamada e armazena

            viagens.ForEach(item =>
            {
                // One request per line identifier of each trip, each passing that line's last
                // update date from the session (null when there is none) and the trip's local
                // time; the requests start here and run concurrently.
                tasksList.AddRange(GetIdentificadorLinha(item.Programacoes).Select(s =>
                    Api.GetBilhetes(s, _sessionService?.BilheteAtualizado?.FirstOrDefault(w => w?.Linha == s)?.DataAtualizacao, item.DataHoraViagem.LocalDateTime)));
            });

            // If any request faults, this await throws and nothing below is saved.
            var taskArray = await Task.WhenAll(tasksList);

            lock (__lockObj)
            using (var realm = GetRealmInstance())
            {
                //Salva os bilhetes da viagem em execução
                foreach (var bilheteResult in taskArray.Where(s => s != null && (s?.Success ?? false)).SelectMany(s => s?.Data))
                {
                    var bilhete = new Bilhete()
                    {
                        CelularPassageiro = bilheteResult.CelularPassageiro,
                        Codigo = bilheteResult.Codigo.ToString(),
                        CpfPassageiro = bilheteResult.CpfPassageiro,
                        DataEmissao = bilheteResult.DataEmissao,
                        Destino = bilheteResult.Destino,
                        DocPassageiro = bilheteResult.DocPassageiro,
                        HoraEmissao = bilheteResult.HoraEmissao,
                        IdentificadorBilhete = bilheteResult.IdentificadorBilhete,
                        Linha = bilheteResult.Linha,
                        MotivoDesconto = bilheteResult.MotivoDesconto,
                        NomePassageiro = bilheteResult.NomePassageiro,
                        NumBilheteEmbarque = bilheteResult.NumBilheteEmbarque,
                        NumSerie = bilheteResult.NumSerie,
                        Origem = bilheteResult.Origem,
                        PerDesconto = bilheteResult.PerDesconto,
                        Poltrona = bilheteResult.Poltrona,
                        Tarifa = bilheteResult.Tarifa,
                        ValorTotal = bilheteResult.ValorTotal

                    };
                    // A ticket is identified by number plus line, so an existing record lends its
                    // primary key Codigo and the Add below overwrites it instead of adding a
                    // second record.
                    var bilheteExistente = realm.All<Bilhete>().FirstOrDefault(w=>w.NumBilheteEmbarque==bilhete.NumBilheteEmbarque && w.Linha==bilhete.Linha); //Caso exista, atualiza o registro
                    if (bilheteExistente!=null)
                        bilhete.Codigo = bilheteExistente.Codigo;
                    // Add with update set replaces the record that has the same Codigo, one write
                    // transaction per ticket.
                    realm.Write(()=>realm.Add(bilhete, true));
                }

                //Atualizar campo "Data máxima de atualização" para saber data da última atualização
                realm.All<Bilhete>().AsEnumerable().GroupBy(g=>g.Linha).AsEnumerable().Select(s=>new {Linha=s.Key, Data=s.Max(m=>m.DataHoraEmissao)}).ForEach(item =>
                {
                    // Runs once for each line in the database, with the latest DataHoraEmissao
                    // among all of its stored tickets, not just the ones downloaded now; the next
                    // download sends this date for the line.
                    _sessionService.SetDataBilheteAtualizado(item.Linha, item.Data);
                });
            }
        }

        //Embarca o passageiro da tela do mobile
        public void EmbarcarPassageiro(params string[] id)
        {
            lock (__lockObj)
            using (var realm = GetRealmInstance())
            {
                // All ids are boarded in a single transaction, so one failure writes none of them.
                realm.Write(()=>
                {
                    foreach (var item in id)
                    {
                        // The id is the ticket's Codigo, the same value GetBilhetes puts in
                        // BilheteWrapper.Id.
                        var bilheteDb = realm.Find<Bilhete>(item);
                        realm.Add(new Embarque {Bilhete = bilheteDb}); //Sabe-de que se tratará de uma cópia do objeto pois o GUID já existe na base de dados
                    }
                });
            }
        }

        //Desembara o passageiro no desembarque
        public void DesembarcarPassageiro(params string[] id)
        {
            lock (__lockObj)
            using (var realm = GetRealmInstance())
            {
                realm.Write(() =>
                {
                    // Distinct keeps a repeated id from removing a second time an Embarque already
                    // removed.
                    foreach (var item in id.Distinct())
                    {
                        // Finds the boarding by its ticket's Codigo, the Id handed out by
                        // GetBilhetes.
                        var embarqueDb = realm.All<Embarque>().AsEnumerable().FirstOrDefault(w => w.Bilhete.Codigo == item);
                        realm.Remove(embarqueDb);
                    }
                });
            }
        }

        //Embarca o bilhete com o barcode
        public (string idBilhete, string codigoBilhete, string mensagem) EmbarcarPassagemBarcode(string barCode)
        {

            try
            {

                //Valida os dados de entrada
                if (barCode?.Length != 74 && barCode?.Length != 118)
                    return (null, null, Resource.DadosInvalidos
);

                if (barCode?.Length == 74)
                {
                    //Identificador da linha
                    var linhaBilhete = barCode.Substring(12, 8);

                    //Identificador das linhas das programações iniciadas e para embarque
                    var linhasProgramacao = GetIdentificadorLinha(GetProgramacoes());
                    // A ticket for a line that is not in the session's programações is rejected
                    // before touching the database.
                    if (!linhasProgramacao.Any(a => a == linhaBilhete))
                        return (null, null, Resource.BilheteNaoPertenceLinha);

                    lock (__lockObj)
                    using (var realm = GetRealmInstance())
                    using (var transaction = realm.BeginWrite())
                    {
                        // Tarifa and PerDesconto hold two implied decimals, so "0000012345"
                        // becomes 123.45; a non-numeric field throws and is caught below as
                        // invalid data.
                        var bilheteLido = new Bilhete()
                        {
                            NumSerie = barCode.Substring(0, 6),
                            NumBilheteEmbarque = barCode.Substring(6, 6),
                            Linha = linhaBilhete,
                            MotivoDesconto = Convert.ToInt32(barCode.Substring(34, 2)),
                            Tarifa = float.Parse(barCode.Substring(36, 10)) / 100,
                            PerDesconto = float.Parse(barCode.Substring(46, 4))/100,
                            CelularPassageiro = barCode.Substring(50, 12),
                            Origem = int.Parse(barCode.Substring(62, 6)),
                            Destino = int.Parse(barCode.Substring(68, 6))
                        };

                        //Verifica se o bilhete consta na base de dados
                        var bilhete =
                            realm.All<Bilhete>().FirstOrDefault(w =>
                                w.NumBilheteEmbarque == bilheteLido.NumBilheteEmbarque && w.Linha==bilheteLido.Linha);
                        // A ticket never downloaded is boarded from the barcode data alone and
                        // stored together with its Embarque.
                        if (bilhete == null)
                        {
                            bilhete = bilheteLido;
                        }
                        else if (realm.All<Embarque>().AsEnumerable().Any(w => w.Bilhete.Codigo == bilhete.Codigo))
                            //Bilhete duplicado
                            return (null, null, Resource.BilheteDuplicado);


                        // Add with update also stores the Bilhete it references when that ticket
                        // is new.
                        realm.Add(new Embarque {Bilhete=bilhete},true);
                        transaction.Commit();
                        // Success returns the ticket's key and number with an empty message; every
                        // failure returns nulls and a message.
                        return (bilhete.Codigo, bilhete.NumBilheteEmbarque, String.Empty);
                    }
                }

                if (barCode.Length == 118)
                {

                    ////Identificador da linha
                    var linhaBilhete = barCode.Substring(53, 8);

                    //Identificador das linhas das programações iniciadas e para embarque
                    var linhasProgramacao = GetIdentificadorLinha(GetProgramacoes());
                    if (!linhasProgramacao.Any(a => a == linhaBilhete))
                        return (null, null, Resource.BilheteNaoPertenceLinha);

                    lock (__lockObj)
                    using (var realm = GetRealmInstance())
                    using (var transaction = realm.BeginWrite())
                    {
                        var bilheteLido = new Bilhete()
                        {
                            NumSerie = barCode.Substring(0, 44),
                            NumBilheteEmbarque = barCode.Substring(44, 9),
                            Linha = linhaBilhete,
                            MotivoDesconto = Convert.ToInt32(barCode.Substring(75, 2)),
                            Tarifa = float.Parse(barCode.Substring(77, 10))/100,
                            PerDesconto = float.Parse(barCode.Substring(87, 5))/100, 
                            CelularPassageiro = barCode.Substring(92, 14),
                            Origem = int.Parse(barCode.Substring(106, 6)),
                            Destino = int.Parse(barCode.Substring(112, 6))
                        };

                        //Verifica se o bilhete consta na base de dados
                        var bilhete =
                            realm.All<Bilhete>().FirstOrDefault(w =>
                                w.NumBilheteEmbarque == bilheteLido.NumBilheteEmbarque && w.Linha==bilheteLido.Linha);
                        if (bilhete == null)
                        {
                            bilhete = bilheteLido;
                        }
                        else if (realm.All<Embarque>().AsEnumerable().Any(w => w.Bilhete.Codigo == bilhete.Codigo))
                            //Bilhete duplicado
                            return (null, null, Resource.BilheteDuplicado);


                        realm.Add(new Embarque { Bilhete = bilhete }, true);
                        transaction.Commit();
                        return (bilhete.Codigo, bilhete.NumBilheteEmbarque, String.Empty);
                    }
                }
                return (null, null, Resource.DadosInvalidos);
            }
            catch
            {
                // Any exception, whether a parse error or a failed lookup, is reported to the
                // caller as invalid data rather than thrown.
                return (null, null, Resource.DadosInvalidos);
            }
        }

        //Embarca o bilhete com as informações digitadas
        public (string, string) EmbarcarPassagemBilhete(string numeroBilhete, string codigoServico)
        {
            try
            {
                lock (__lockObj)
                using (var realm = GetRealmInstance())
                using (var transaction = realm.BeginWrite())
                {
                    // The line is built only from the service's first type, padded to 8 characters
                    // like every other line identifier.
                    var servico = realm.Find<Servico>(codigoServico);
                    var linha = (servico.Linha.CodigoAntt + servico.TiposServico[0].Codigo).PadLeft(8,'0');

                    //Verifica se o bilhete já foi lido
                    if (realm.All<Embarque>().AsEnumerable().Any(w =>
                        w.Bilhete.NumBilheteEmbarque == numeroBilhete && w.Bilhete.Linha == linha))
                        //Bilhete duplicado
                        return (null, Resource.BilheteDuplicado);

                    // A sold ticket already downloaded for the line is boarded itself; only an
                    // unknown number makes a new ticket.
                    var bilheteDigitadoNew = realm.All<Bilhete>().FirstOrDefault(w =>
                        w.NumBilheteEmbarque == numeroBilhete && w.Linha == linha) ?? new Bilhete()
                    {
                        NumSerie = "000063",
                        NumBilheteEmbarque = numeroBilhete,
                        Linha = linha
                    };

                    // Add with update stores the new Bilhete along with its Embarque, and the
                    // commit writes both at once.
                    realm.Add(new Embarque {Bilhete=bilheteDigitadoNew},true);
                    transaction.Commit();
                    // The returned Codigo is whatever the Bilhete holds after Add.
                    return (bilheteDigitadoNew.Codigo, String.Empty);
                }
            }
            catch
            {
                // A service code with no match, or a service with no types, throws and ends here
                // as invalid data.
                return (null, Resource.DadosInvalidos);
            }
        }

        //Obtém os tipos de serviços dos tickets que podem ser adicionados manualmente
        public IEnumerable<InserirBilheteWrapper> GetInserirBilhete()
        {
            lock (__lockObj)
            using (var realm = GetRealmInstance())
            {
                // Before departure no trip runs yet; the edited programações must be non-null.
                var programacoes = (_sessionService.ViagemEmExecucao ?? new ViagemEmExecucao[0]).SelectMany(s=>s.Programacoes).ToList();
                programacoes.AddRange(_sessionService.ProgramacoesEmEdicaoCodigo);
                // A programação present both in a running trip and in editing yields a single
                // entry.
                programacoes = programacoes.Distinct().ToList();

                // One option per programação, where Codigo is the line identifier of the first
                // service type and Linha reads "Origem - Destino", adding " - Observacao" when
                // there is one.
                return realm.All<Programacao>().AsEnumerable().Where(w=>programacoes.Contains(w.Codigo)).AsEnumerable().Select(s => new InserirBilheteWrapper()
                {
                    Tipo = s.Servico.TiposServico[0].Descricao,
                    Servico =  s.Servico.Codigo,
                    Codigo = (s.Servico.Linha.CodigoAntt + s.Servico.TiposServico[0].Codigo).PadLeft(8, '0'),
                    Linha = s.Servico.Linha.Origem + " - " + s.Servico.Linha.Destino + (!string.IsNullOrEmpty(s.Servico.Linha.Observacao) ? " - " + s.Servico.Linha.Observacao : ""),
                }).ToList();
            }
        }
    }

}
