/*
 * Lists the trip types from the service. A tap on Regular opens the scheduled-departure screen and
 * a tap on Extra opens the extra-trip screen, clearing the back stack each time so this list
 * cannot be returned to.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Triip
{
    public class TipoViagemViewModel : BaseListViewModel<TipoViagemWrapper>
    {
        private readonly ITipoViagemService _tipoViagemService;
        private readonly INavigationService _navigationService;

        public TipoViagemViewModel(ITipoViagemService tipoViagemService
            , INavigationService navigationService) : base(Resource.TipoViagemTitle)
        {
            _tipoViagemService = tipoViagemService;
            _navigationService = navigationService;
        }

        protected override async Task<IEnumerable<TipoViagemWrapper>> GetDataAsync()
        {
            // The service call is synchronous, so the returned task has already completed.
            return _tipoViagemService.Get();
        }

        protected override async Task ExecuteItemClickCommand(TipoViagemWrapper item)
        {
            // Any other TipoViagem value matches no case, so that tap does nothing.
            switch (item.TipoViagem)
            {
                case TipoViagem.Regular:
                    await _navigationService.NavigateAndClearBackStackAsync<HorarioProgramadoViewModel>();
                    break;
                case TipoViagem.Extra:
                    await _navigationService.NavigateAndClearBackStackAsync<HorarioExtraViewModel>();
                    break;
            }
        }
    }
}
