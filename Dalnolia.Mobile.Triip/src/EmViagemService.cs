/*
 * Builds the display list of trips the current session is running, with the source chosen by
 * application type. For Bus, it takes each running trip's first schedule code from the session and
 * looks that schedule up in Realm. The lookup runs inside the shared lock. Each item is labelled
 * with the line description and the first service type. For Fretamento, it returns a single item
 * holding the session's authorization code. Any other type yields an empty list.
 */
using Realms;
using System.Collections.Generic;
using System.Linq;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public class EmViagemService : BaseService, IEmViagemService
    {
        private readonly ISessionService _sessionService;

        private readonly IConfiguracaoSharedService _configuracaoSharedService;

        /// <summary>
        /// Construtor.
        /// </summary>
        public EmViagemService(ISessionService sessionService,
                               IConfiguracaoSharedService configuracaoSharedService)
        {
            _sessionService = sessionService;
            _configuracaoSharedService = configuracaoSharedService;
        }


        public IList<EmViagemWrapper> Get()
        {
            var programacoes = new List<EmViagemWrapper>();

            switch (_sessionService.TipoAplicacao)
            {
                case TipoAplicacao.Bus:
                    // The Realm instance is opened and disposed inside the lock, so each lookup
                    // finishes before another locked caller can start.
                    lock (__lockObj)
                    {
                        using (var realm = GetRealmInstance())
                        {
                            // Only index 0 of each trip's schedule list is read, so every running
                            // trip needs at least one schedule code.
                            var programacoesCodigo = _sessionService.ViagemEmExecucao.Select(s => s.Programacoes[0]);

                            foreach (var programacaoCodigo in programacoesCodigo)
                            {
                                var programacao = realm.Find<Programacao>(programacaoCodigo);
                                var linha = programacao.Servico.Linha.Descricao;
                                // The schedule must exist in Realm and have a service, a line and
                                // at least one service type.
                                var tipoServico = programacao.Servico.TiposServico[0].Descricao;

                                // Example: line "Centro" with type "Executivo" gives "Centro
                                // (Executivo)".
                                programacoes.Add(new EmViagemWrapper()
                                {
                                    Linha = linha + " (" + tipoServico + ")"
                                });
                            }
                        }
                    }

                    break;
                case TipoAplicacao.Fretamento:
                    programacoes.Add(new EmViagemWrapper()
                    {
                        Linha = _sessionService.CodigoAutorizacao
                    });
                    break;
            }



            return programacoes;
        }
    }
}
