/*
 * Builds destination choices, either from the local Realm database for given service codes or as a
 * fixed two-item list. Get keeps schedules that run today and this month and labels each by the
 * line end it heads toward. It then drops duplicate labels and keeps only directions for which the
 * scheduled-time service returns at least one time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolia.Mobile.Shared;
using Realms;

namespace Dalnolia.Mobile.Triip
{
    public class DestinoService : BaseService, IDestinoService
    {
        private readonly IHorarioProgramadoService _horarioProgramadoService;

        public DestinoService(IHorarioProgramadoService horarioProgramadoService)
        {
            _horarioProgramadoService = horarioProgramadoService;
        }

        public IEnumerable<DestinoWrapper> Get(string[] servicosCodigo)
        {
            lock (__lockObj)
            {
                // The lock guards all Realm access made through the shared lock object in
                // BaseService.
                using (var realm = GetRealmInstance())
                {
                    var hoje = DateTime.Now.Date;
                    // DayOfWeek casts Sunday to 0 through Saturday to 6; on a Monday this gives 1,
                    // which is compared with each Saidas.Dia.
                    var diaSemana = (int)hoje.DayOfWeek;
                    var mes = DateTime.Now.Month;

                    // ToList runs inside the using block, so every Realm object is read before the
                    // instance is disposed. Ida schedules show the line's Destino and any other
                    // direction shows its Origem. GroupBy keeps the first entry for each label.
                    return realm.All<Servico>()
                                .AsEnumerable()
                                .Where(z => servicosCodigo.Contains(z.Codigo))
                                .SelectMany(sm => sm.Programacoes)
                                .Where(w => w.Saidas.AsEnumerable().Any(s => s.Dia == diaSemana) && w.Meses.AsEnumerable().Contains(mes))
                                .Select(s => new DestinoWrapper
                                {
                                    Descricao = s.Sentido == (int)SentidoLinha.Ida ? s.Servico.Linha.Destino : s.Servico.Linha.Origem,
                                    SentidoLinha = s.Sentido
                                })
                                .GroupBy(p => p.Descricao)
                                .Select(g => g.First())
                                .Where(w => _horarioProgramadoService.Get(w.SentidoLinha, servicosCodigo).Any())
                                .ToList();
                }
            }
        }

        /// <summary>
        /// Each description is the enum member name, and no database or schedule filtering is done.
        /// </summary>
        public IEnumerable<DestinoWrapper> GetDefault()
        {
            return new List<DestinoWrapper>
            {
                new DestinoWrapper(SentidoLinha.Ida),
                new DestinoWrapper(SentidoLinha.Volta)
            };
        }
    }
}
