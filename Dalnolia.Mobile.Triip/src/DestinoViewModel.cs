/*
 * Lists destinations for the current application type and, on selection, records the chosen
 * direction in the session and moves on. The session's TipoAplicacao picks both the data source
 * and the next screen, so Bus and Fretamento share this list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Triip
{
    public class DestinoViewModel : BaseListViewModel<DestinoWrapper>
    {
        private readonly IDestinoService _destinoService;
        private readonly ISessionService _sessionService;
        private readonly INavigationService _navigationService;

        public DestinoViewModel(IDestinoService destinoService, ISessionService sessionService, INavigationService navigationService) : base(Resource.DestinoTitle)
        {
            _destinoService = destinoService;
            _sessionService = sessionService;
            _navigationService = navigationService;
        }

        protected override async Task ExecuteItemClickCommand(DestinoWrapper item)
        {
            // Bus goes on to choosing the trip type and Fretamento to its summary. Any other type
            // does nothing and leaves the user here.
            switch (_sessionService.TipoAplicacao)
            {
                case TipoAplicacao.Bus:
                    _sessionService.SetSentidoLinhaBus(item.SentidoLinha);
                    await _navigationService.NavigateAndClearBackStackAsync<TipoViagemViewModel>();
                    break;
                case TipoAplicacao.Fretamento:
                    _sessionService.SetSentidoLinhaFretamento(item.SentidoLinha);
                    await _navigationService.NavigateAndClearBackStackAsync<ResumoFretamentoViewModel>();
                    break;
            }
        }

        protected override async Task<IEnumerable<DestinoWrapper>> GetDataAsync()
        {
            // There is no await, so the Realm query runs synchronously on the caller's thread.
            // Only Bus filters by the session's service codes.
            return _sessionService.TipoAplicacao == TipoAplicacao.Bus ? _destinoService.Get(_sessionService.ServicosCodigo) : _destinoService.GetDefault();
        }
    }
}
