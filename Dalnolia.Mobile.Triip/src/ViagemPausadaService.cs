/*
 * Builds the summary shown for paused trips, reading the session's running trips, driver and
 * vehicle under the BaseService lock. Each running trip's first Programacao is loaded from Realm
 * and turned into display text. Only strings and GUIDs go into the returned wrapper, so it stays
 * usable after the Realm instance is disposed.
 */
using System.Collections.Generic;
using Dalnolia.Mobile.Services;
using Realms;

namespace Dalnolia.Mobile.Triip
{
    internal class ViagemPausadaService : BaseService, IViagemPausadaService
    {
        private readonly ISessionService _sessionService;

        public ViagemPausadaService(ISessionService sessionService)
        {
            _sessionService = sessionService;
        }

        public ViagemPausadaWrapper Get()
        {
            lock (__lockObj)
            {
                // The Realm instance lives only for this call; everything the caller needs is
                // copied out before the using block ends.
                using (var realm = GetRealmInstance())
                {
                    List<ViagemEmExecucaoWrapper> viagens = new List<ViagemEmExecucaoWrapper>();
                    foreach (var viagem in _sessionService.ViagemEmExecucao)
                    {
                        // Each session trip must have at least one Programacao id, and only the
                        // first one supplies the service and line text.
                        var programacao = realm.Find<Programacao>(viagem.Programacoes[0]);
                        viagens.Add(new ViagemEmExecucaoWrapper
                        {
                            Title = "Linha - " + programacao.Servico.TiposServico[0].Descricao,
                            Descricao = (programacao.Servico.Linha.Origem + " - " + programacao.Servico.Linha.Destino + (string.IsNullOrEmpty(programacao.Servico.Linha.Observacao) ? "" : " - " + programacao.Servico.Linha.Observacao)),
                            GuidViagem = viagem.GuidViagem
                        });
                    }
                    ViagemPausadaWrapper data = new ViagemPausadaWrapper
                    {
                        Linhas = viagens,
                        Motorista = this._sessionService.Motorista.Nome,
                        Veiculo = this._sessionService.Veiculo.Identificador + " - " + this._sessionService.Veiculo.Placa,
                    };
                    return data;
                }
            }
        }
    }
}
