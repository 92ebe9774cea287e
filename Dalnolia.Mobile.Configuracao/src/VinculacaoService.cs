/*
 * Builds the list of operations the current driver is linked to at this moment. It first gathers
 * the linkages named by the driver's contingency records and keeps those whose visit window and
 * weekday match now. If none survive, it uses all linkages stored for the driver's matricula with
 * the same filter. A single survivor becomes the session's current linkage. Each survivor is
 * paired with its ConfiguracaoApp to form an OperacaoWrapper, and operations repeated by Id are
 * reduced to the first one.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Configuracao
{
    public class VinculacaoService : BaseService, IVinculacaoService
    {
        /// <summary>
        /// Every VinculacaoWrapper built here references this same list through CodigosRota, so
        /// routes added later also appear in wrappers created earlier. The list belongs to the
        /// instance and keeps growing across calls.
        /// </summary>
        private List<RotaWrapper> rotasOperacoes = new List<RotaWrapper>();
        readonly IOpAssistUserSessionService _userSessionService;

        public VinculacaoService(IOpAssistUserSessionService userSessionService) : base(userSessionService.IpPorta)
        {
            _userSessionService = userSessionService;
        }

        /// <summary>
        /// Recupera as operações de vinculação da base de dados realm.
        /// </summary>
        /// <returns>Retorna um <see cref="IEnumerable{T}"/>.</returns>
        public async Task<IEnumerable<OperacaoWrapper>> GetOperacoesVinculacao()
        {
            // No await occurs in the body, so the method runs synchronously and returns an already
            // completed task.
            using (var realm = base.GetRealmInstance())
            {
                var listContingencia = realm.All<Contingencia>()
                    .AsEnumerable()
                    .Where(c => c.MatriculaMotorista == _userSessionService.Motorista.Matricula)
                    .Select(x => ToContingenciaWrapper(x))
                    .ToList();

                var listVinculacao = new List<VinculacaoWrapper>();

                if (listContingencia != null && listContingencia.Count > 0)
                {
                    foreach (var contingencia in listContingencia)
                    {
                        // A contingency is linked to a Vinculacao through equal Codigo values;
                        // contingencies with no matching linkage are skipped.
                        var vinculacao = realm.All<Vinculacao>().FirstOrDefault(v => v.Codigo == contingencia.Codigo);

                        if (vinculacao != null)
                        {
                            listVinculacao.Add(ToVinculacaoWrapper(vinculacao));
                        }
                    }
                }


                // The result is never null, since the filter always returns a list; an empty list
                // triggers the fallback below.
                IList<VinculacaoWrapper> vinculacoes = FiltrarVinculacoesPorPeriodo(listVinculacao);
                
                if (vinculacoes == null || vinculacoes.Count == 0)
                {
                    // The fallback ignores contingencies and takes every linkage whose
                    // MatriculaMotorista is the current driver's.
                    listVinculacao = realm.All<Vinculacao>()
                        .AsEnumerable()
                        .Where(v => v.MatriculaMotorista == _userSessionService.Motorista.Matricula)
                        .Select(x => ToVinculacaoWrapper(x))
                        .ToList();

                    vinculacoes = FiltrarVinculacoesPorPeriodo(listVinculacao);

                }

                // The current linkage is set here only when exactly one remains; with none or
                // several, the session's current linkage is left unchanged, and
                // SetCurrentVinculacao can set it by code.
                if (vinculacoes.Count == 1)
                {
                    _userSessionService.SetVinculacaoAtual(vinculacoes[0]);
                }

                var operacoesVincu = new List<OperacaoWrapper>();

                foreach (var vinc in vinculacoes)
                {
                    var configApp = realm.All<ConfiguracaoApp>().FirstOrDefault(c => c.IdOperacao == vinc.CodigoOperacao);

                    var rotaWrapper = new RotaWrapper
                    {
                        Codigo = vinc.CodigoRota,
                        Descricao = vinc.DescricaoRota
                    };

                    // The route is recorded before the ConfiguracaoApp check, so linkages whose
                    // operation has no configuration still add a route even though they yield no
                    // operation.
                    rotasOperacoes.Add(rotaWrapper);

                    if (configApp != null)
                    {
                        // Cnpj is the first "CNE" setting found across all of the configuration's
                        // applications, in stored order, or "" when there is none.
                        var operacao = new OperacaoWrapper
                        {
                            Id = configApp.IdOperacao,
                            Descricao = configApp.Descricao,
                            CodigoVinculacao = vinc.Codigo,
                            Cnpj = configApp.Aplicacoes
                                ?.AsEnumerable()
                                .SelectMany(ap => ap.Configuracoes)
                                ?.AsEnumerable()
                                ?.FirstOrDefault(f => f.Key == "CNE")
                                ?.Value ?? ""
                        };

                        operacoesVincu.Add(operacao);
                    }
                }

                // For example, linkages yielding operation Ids 1, 2, 1 produce the operations 1
                // and 2, keeping the first entry for Id 1 and its CodigoVinculacao.
                operacoesVincu = FiltrarOperacoes(operacoesVincu).ToList();

                return operacoesVincu;
            }
        }

        public void SetCurrentVinculacao(long codigoVinculacao)
        {
            using (var realm = base.GetRealmInstance())
            {
                var vinculacao = realm.All<Vinculacao>().FirstOrDefault(v => v.Codigo == codigoVinculacao);
                if (vinculacao != null)
                {
                    _userSessionService.SetVinculacaoAtual(ToVinculacaoWrapper(vinculacao));
                }
            }
        }

        private IList<VinculacaoWrapper> FiltrarVinculacoesPorPeriodo(IEnumerable<VinculacaoWrapper> vinculacoes)
        {
            var listVinculacaoFiltrada = new List<VinculacaoWrapper>();

            foreach (var vinc in vinculacoes)
            {
                // InicioPeriodoVisita and FimPeriodoVisita must be text TimeSpan.Parse accepts,
                // such as "08:00"; otherwise it throws and the whole call fails.
                TimeSpan startTime = TimeSpan.Parse(vinc.InicioPeriodoVisita);
                TimeSpan endTime = TimeSpan.Parse(vinc.FimPeriodoVisita);
                TimeSpan margin = new TimeSpan(0, 15, 0);

                // Shifting now back 15 minutes widens the end bound: at 12:10 with end 12:00, now
                // becomes 11:55 and still matches. At 00:05 it wraps back to 23:50.
                TimeSpan now = DateTime.Now.TimeOfDay - margin;
                if (now < TimeSpan.Zero)
                    now += TimeSpan.FromDays(1);

                // A same-day window needs both bounds met; a window that runs past midnight,
                // such as 22:00 to 02:00, is kept when either bound alone is met.
                if (startTime <= endTime ? (now >= startTime && now <= endTime) : (now <= endTime || now >= startTime))
                {
                    listVinculacaoFiltrada.Add(vinc);
                }

                // DayOfWeek numbers Sunday as 0 through Saturday as 6, so DiasDaSemana has to use
                // that numbering to match.
                DayOfWeek currentDayOfWeek = DateTime.Today.DayOfWeek;

                // A linkage added by the time check is removed again when today's weekday is not
                // listed, so both conditions are required.
                if (!vinc.DiasDaSemana.Contains((int)currentDayOfWeek))
                {
                    listVinculacaoFiltrada.Remove(vinc);
                }
            }

            return listVinculacaoFiltrada;
        }

        private IList<OperacaoWrapper> FiltrarOperacoes(IEnumerable<OperacaoWrapper> operacoes)
        {
            var listOperacaoFiltrada = new List<OperacaoWrapper>();

            foreach (var operacao in operacoes)
            {
                // An operation is added when its Id occurs once in the input or is not yet in the
                // result, which keeps only the first occurrence of each Id and preserves input
                // order.
                if (operacoes.Count(o => o.Id == operacao.Id) <= 1 || !listOperacaoFiltrada.Any(o => o.Id == operacao.Id))
                {
                    listOperacaoFiltrada.Add(operacao);
                }
            }

            return listOperacaoFiltrada;
        }

        /// <summary>
        /// Coletores is copied into a new list, while CodigosRota is the shared rotasOperacoes
        /// list, not a copy.
        /// </summary>
        private VinculacaoWrapper ToVinculacaoWrapper(Vinculacao vinculacao)
        {
            return new VinculacaoWrapper
            {
                Id = vinculacao.Id,
                Codigo = vinculacao.Codigo,
                MatriculaMotorista = vinculacao.MatriculaMotorista,
                CodigoOperacao = vinculacao.CodigoOperacao,
                CodigoSetor = vinculacao.CodigoSetor,
                CodigoMacro = vinculacao.CodigoMacro,
                CodigoRota = vinculacao.CodigoRota,
                CodigoPeriodoVisita = vinculacao.CodigoPeriodoVisita,
                DescricaoPeriodoVisita = vinculacao.DescricaoPeriodoVisita,
                DescricaoOperacao = vinculacao.DescricaoOperacao,
                DescricaoSetor = vinculacao.DescricaoSetor,
                DescricaoRota = vinculacao.DescricaoRota,
                PeriodoVisita = vinculacao.PeriodoVisita,
                InicioPeriodoVisita = vinculacao.InicioPeriodoVisita,
                FimPeriodoVisita = vinculacao.FimPeriodoVisita,
                DiasDaSemana = vinculacao.DiasDaSemana,
                Coletores = vinculacao.Coletores.AsEnumerable().Select(ct => ct).ToList(),
                CodigosRota = rotasOperacoes
            };
        }
        
        /// <summary>
        /// Copies only the fields used to find the contingency's linkage and owner.
        /// </summary>
        private ContingenciaWrapper ToContingenciaWrapper(Contingencia contingencia)
        {
            return new ContingenciaWrapper
            {
                Id = contingencia.Id,
                Codigo = contingencia.Codigo,
                MatriculaMotorista = contingencia.MatriculaMotorista,
                Data = contingencia.Data
            };
        }
    }
}
