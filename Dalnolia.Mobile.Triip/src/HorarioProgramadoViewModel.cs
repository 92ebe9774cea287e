/*
 * Shows the scheduled departure times for the session's line direction and services, filtered by
 * typed text. GetDataAsync pulls the list from IHorarioProgramadoService.Get using the direction
 * and service codes already stored in the session. Tapping a time saves its programming codes and
 * a UTC trip time in the session, then opens the bus summary screen with the back stack cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Triip
{
    public class HorarioProgramadoViewModel : BaseListSearchViewModel<HorarioProgramadoWrapper>
    {
        readonly IHorarioProgramadoService _horarioProgramadoService;
        readonly ISessionService _sessionService;
        readonly INavigationService _navigationService;

        public override string SearchPlaceholder => Resource.HorarioSearchPlaceholder;

        public HorarioProgramadoViewModel(IHorarioProgramadoService horarioProgramadoService, 
                                    ISessionService sessionService,
                                    INavigationService navigationService) : base(Resource.HorarioTitle)
        {
            _horarioProgramadoService = horarioProgramadoService;
            _sessionService = sessionService;
            _navigationService = navigationService;
        }

        protected override async Task<IEnumerable<HorarioProgramadoWrapper>> GetDataAsync()
        {
            // SentidoLinha is read with .Value, so the session must have a direction set before
            // this list loads.
            return _horarioProgramadoService.Get(_sessionService.SentidoLinha.Value, _sessionService.ServicosCodigo);
        }

        protected override async Task ExecuteItemClickCommand(HorarioProgramadoWrapper item)
        {
            _sessionService.SetProgramacoesEmEdicaoCodigo(item.CodigosProgramacoes);
            var now = DateTimeOffset.Now.Date;
            // Horario must be exactly "hh:mm", for example "07:30" gives 7 hours 30 minutes.
            var timeSpan = TimeSpan.ParseExact(item.Horario, @"hh\:mm", null);
            // Date gives a DateTime with no kind, which ToUniversalTime treats as local: today at
            // midnight plus 07:30, converted to UTC.
            now = now.Add(timeSpan).ToUniversalTime();
            _sessionService.SetDataHoraViagem(now, "00");
            await _navigationService.NavigateAndClearBackStackAsync<ResumoBusViewModel>();
        }

        protected override IEnumerable<HorarioProgramadoWrapper> OnFilterItems(IEnumerable<HorarioProgramadoWrapper> list)
        {
            // Plain substring match on the time text, so "07" matches both "07:15" and "10:07".
            return list.Where(w => w.Horario.Contains(TextFilter));
        }
    }
}
