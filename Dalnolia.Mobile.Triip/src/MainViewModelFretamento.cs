/*
 * Makes MainViewModel use TipoAplicacao.Fretamento by overriding one property; both services pass
 * unchanged to the base constructor, which supplies everything else.
 */
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Triip {
    public class MainViewModelFretamento : MainViewModel { 
        protected override TipoAplicacao TipoAplicacao => TipoAplicacao.Fretamento;

        public MainViewModelFretamento(INavigationService navigationService, ISessionService sessionService) : base(navigationService, sessionService) {
        }
    }
}
