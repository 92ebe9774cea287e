/*
 * Reads lines from the local Realm database and turns the services that run today into display
 * wrappers. It also checks whether a set of selected service codes shares schedule data. Get
 * filters by the operation id held in local storage and by the current month and weekday, and it
 * runs under the lock object inherited from the base service. HasDadosCompativeis delegates its
 * check to the destination and scheduled-time services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolia.Mobile.Plugin;
using Realms;

namespace Dalnolia.Mobile.Triip
{
    public class LinhaService : BaseService, ILinhaService
    {
        private readonly ILocalStorageService _localStorageService;
        private readonly IDestinoService _destinoService;
        private readonly IHorarioProgramadoService _horarioProgramadoService;

        public LinhaService(ILocalStorageService localStorageService, IDestinoService destinoService, IHorarioProgramadoService horarioProgramadoService)
        {
            _localStorageService = localStorageService;
            _destinoService = destinoService;
            _horarioProgramadoService = horarioProgramadoService;
        }

        public IEnumerable<LinhaWrapper> Get()
        {
            // Calls that hold __lockObj never overlap. The Realm instance is disposed when the
            // using block ends, which is why the final ToList builds every wrapper before the
            // method returns.
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    // Convert.ToInt32 turns a null stored value into 0, so with no operation saved
                    // only lines with IdOperacao 0 match; a non-numeric value throws.
                    var idOperacao = Convert.ToInt32(_localStorageService["global_identificador_operacao"]);

                    // DayOfWeek numbers Sunday as 0 through Saturday as 6, so Saida.Dia must use
                    // the same numbering; the month runs from 1 to 12.
                    var diaSemana = (int)DateTime.Now.Date.DayOfWeek;
                    var mes = DateTime.Now.Month;

                    // Only the IdOperacao filter is applied in the Realm query; after AsEnumerable
                    // the rest runs in memory. A service qualifies when at least one of its
                    // Programacoes lists the current month and has a departure on today's weekday.
                    // Each qualifying service yields its own wrapper, so a line with two such
                    // services appears twice.
                    return realm.All<Linha>()
                        .Where(w => w.IdOperacao == idOperacao)
                        .AsEnumerable()
                        .SelectMany(s => s.Servicos)
                        .Where(servico => servico.Programacoes.AsEnumerable().Any(programacao => programacao.Meses.AsEnumerable().Contains(mes) && programacao.Saidas.Any(saida => saida.Dia == diaSemana)))
                        .ToList()
                        .Select(s =>
                        new LinhaWrapper()
                        {
                            AnttCodigo = s.Linha.CodigoAntt,
                            ServicoCodigo = s.Codigo,
                            Identificador = s.Linha.CodigoInterno,
                            Destino = s.Linha.Destino,
                            Observacao = s.Linha.Observacao,
                            Origem = s.Linha.Origem,
                            TipoOnibus = string.Join("/", s.TiposServico.AsEnumerable().Select(t => t.Descricao))
                        })
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any destination of the given lines has at least one scheduled
        /// time for those codes. A null schedule result counts as none, and an empty destination
        /// list gives false.
        /// </summary>
        public bool HasDadosCompativeis(string[] codigosLinha)
        {
            var listaDestinos = _destinoService.Get(codigosLinha); 

            foreach (var destino in listaDestinos)
            {
                if (_horarioProgramadoService.Get(destino.SentidoLinha, codigosLinha)?.Any() == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
