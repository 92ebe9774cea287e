/*
 * Makes MainViewModel use TipoAplicacao.Bus by overriding one property; both services pass
 * unchanged to the base constructor, which supplies everything else.
 */
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Triip {
    public class MainViewModelBus : MainViewModel { 
       protected override TipoAplicacao TipoAplicacao => TipoAplicacao.Bus;

        public MainViewModelBus(INavigationService navigationService, ISessionService sessionService) : base(navigationService, sessionService) {
        }
    }
    

}
