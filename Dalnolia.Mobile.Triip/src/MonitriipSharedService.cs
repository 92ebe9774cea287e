/*
 * Downloads scheduled trips for each operation from the API and rewrites the stored hierarchy of
 * routes, services, schedules and departures in a Realm database, then tells the session service
 * that routes changed. LoadLinhasAsync works from given operation id and CNPJ pairs, while
 * LoadAtualizacaoLinhasAsync rebuilds those pairs from routes already stored and reuses the same
 * path. Realm reads and writes happen inside the shared __lockObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class MonitriipSharedService : BaseService, IDownloadMonitriipSharedService
    {
        readonly ISessionService _sessionService;

        /// <summary>
        /// The session service is used only to signal route updates after a save.
        /// </summary>
        public MonitriipSharedService(IOpAssistUserSessionService userSessionService, ISessionService sessionService) : base(userSessionService.IpPorta)
        {
            _sessionService = sessionService;
        }

        public async Task LoadLinhasAsync(KeyValueParameter<int, string>[] operacoesCnpj)
        {
            var linhas = await GetLinhas(operacoesCnpj);

            // Task.Run moves the lock and the synchronous Realm write onto a thread pool thread.
            await Task.Run(() => SaveLinhas(linhas));
        }

        private void SaveLinhas(IEnumerable<LinhaResponse> linhas)
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {
                        // Only the stored data of operations that returned routes is cleared before
                        // the new data goes in; other operations keep theirs. Service types are
                        // merged by primary key through update: true.
                        var operacoes = new HashSet<int>(linhas.Select(l => l.IdOperacao));
                        // Removal goes from departures up to routes because each filter reaches
                        // the operation through parent links, and a child whose parent was removed
                        // first would no longer match. ToList takes a snapshot before anything is
                        // removed.
                        foreach (var item in realm.All<Saida>().AsEnumerable().Where(s => s.Programacao?.Servico?.Linha != null && operacoes.Contains(s.Programacao.Servico.Linha.IdOperacao)).ToList())
                            realm.Remove(item);
                        foreach (var item in realm.All<Programacao>().AsEnumerable().Where(p => p.Servico?.Linha != null && operacoes.Contains(p.Servico.Linha.IdOperacao)).ToList())
                            realm.Remove(item);
                        foreach (var item in realm.All<Servico>().AsEnumerable().Where(s => s.Linha != null && operacoes.Contains(s.Linha.IdOperacao)).ToList())
                            realm.Remove(item);
                        foreach (var item in realm.All<Linha>().AsEnumerable().Where(l => operacoes.Contains(l.IdOperacao)).ToList())
                            realm.Remove(item);

                        // Only departures are added. Their linked schedule, service and route go
                        // in with them, so a service with no schedule, or a schedule with no
                        // departures, is not written.
                        foreach (var response in linhas)
                        {
                            var linha = response.GetLinha<Linha>();

                            foreach (var sr in response.Servicos)
                            {
                                var servico = sr.GetServico<Servico>();
                                servico.Linha = linha;

                                foreach (var programacaoResponse in sr.Programacao)
                                {
                                    var programacao = programacaoResponse.GetProgramacao<Programacao>();
                                    programacao.Servico = servico;
                                    foreach (var saidaResponse in programacaoResponse.Saidas)
                                    {
                                        var saida = saidaResponse.GetSaida<Saida>();
                                        saida.Programacao = programacao;
                                        realm.Add(saida, update: true);
                                    }
                                }

                            }
                        }

                        // If anything throws before this line, disposing the uncommitted
                        // transaction discards the removals too.
                        transaction.Commit();
                    }
                }
            }

            // This runs after the lock is released, even when nothing was downloaded.
            _sessionService.LinhaAtualizada();
        }

        /// <summary>
        /// Returns null when the call fails, reports no success, or has no data, and any exception
        /// is swallowed. Each route is stamped with the operation it came from. For example, the
        /// pair (7, c) gives every route IdOperacao 7 and Cnpj c, which the clear step and later
        /// reloads depend on.
        /// </summary>
        async Task<IEnumerable<LinhaResponse>> GetLinhas(KeyValueParameter<int, string> parm)
        {
            try
            {
                var result = await Api.GetViagensProgramadasAsync(parm.Key);
                if(result.Success && result.Data != null && result.Data.Any())
                {
                    var values = result.Data.ToList();
                    values.ForEach(item => {
                        item.Cnpj = parm.Value;
                        item.IdOperacao = parm.Key;
                    });
                    return values;
                }

            }
            catch (Exception)
            {
            }

            return null;
        }

        async Task<IEnumerable<LinhaResponse>> GetLinhas(KeyValueParameter<int, string>[] operacoesCnpj)
        {
            // Operations are requested concurrently. Failed ones are dropped, so their stored
            // routes are not cleared and stay as they were.
            var linhas = (await Task.WhenAll(operacoesCnpj.Select(s => GetLinhas(s))))
                .Where(w => w != null)
                .SelectMany(s => s);
                
            return linhas;
        }

        public async Task LoadAtualizacaoLinhasAsync()
        {
            KeyValueParameter<int, string>[] operacoesCnpj;
            lock (__lockObj)
            {

                using (var realm = GetRealmInstance())
                {
                    // Keeps one pair per operation id and takes the CNPJ from its first route.
                    // Three routes under operation 5 yield a single pair (5, cnpj). ToArray reads
                    // everything before the Realm instance is disposed.
                    operacoesCnpj = realm.All<Linha>().AsEnumerable()
                    .Select(s => new KeyValueParameter<int, string>(s.IdOperacao, s.Cnpj))
                    .GroupBy(p => p.Key)
                    .Select(g => g.First()).ToArray();
                }
            }

            // With no stored routes this gets an empty array, so nothing is removed and it still
            // notifies the session.
            await LoadLinhasAsync(operacoesCnpj);
        }
    }
}
