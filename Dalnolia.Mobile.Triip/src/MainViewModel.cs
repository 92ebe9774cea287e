/*
 * Picks the screen to open at start-up from the application type that each subclass fixes and the
 * step stored in the session. InitializeAsync runs LoadConfigAsync, which chooses between the Bus
 * and Fretamento mappings. It then records the application type in the session service and
 * navigates to the chosen view model. Navigation clears the back stack, so this screen is not left
 * behind it.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Triip
{
    public abstract class MainViewModel : Dalnolia.Mobile.Base.BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly ISessionService _sessionService;

        protected abstract TipoAplicacao TipoAplicacao { get; }

        protected MainViewModel(INavigationService navigationService, ISessionService sessionService)
            : base(Resource.MainTitle)
        {
            _navigationService = navigationService;
            _sessionService = sessionService;
        }

        #region Methods

        public override async Task InitializeAsync()
        {
            await LoadConfigAsync();
        }

        private async Task LoadConfigAsync()
        {
            // Only TipoAplicacao.Bus uses the bus mapping; every other value goes to the
            // Fretamento mapping.
            var typeNavigate = TipoAplicacao == TipoAplicacao.Bus ? this.GetTypeBus() : this.GetTypeFretamento();

            // Set before navigating, so the session already holds it when the target screen loads.
            _sessionService.SetTipoAplicacao(TipoAplicacao);

            if (typeNavigate != null)
            {
                await _navigationService.NavigateAndClearBackStackAsync(typeNavigate);
            }
        }

        private Type GetTypeBus()
        {
            switch (_sessionService.SessionState)
            {
                case SessionState.Linha:
                    return typeof(LinhaViewModel);
                case SessionState.TipoViagem:
                    return typeof(TipoViagemViewModel);
                case SessionState.HorarioProgramado:
                    return typeof(HorarioProgramadoViewModel);
                case SessionState.HorarioExtra:
                    return typeof(HorarioExtraViewModel);
                case SessionState.Destino:
                    return typeof(DestinoViewModel);
                case SessionState.Resumo:
                    // At Resumo the summary kind decides: Continuar opens ViagemPausadaViewModel,
                    // Finalizar opens EmViagemViewModel, and any other value opens
                    // ResumoBusViewModel.
                    return this._sessionService.TipoResumo == TipoResumo.Continuar
                        ? typeof(ViagemPausadaViewModel)
                        : (this._sessionService.TipoResumo == TipoResumo.Finalizar
                            ? typeof(EmViagemViewModel)
                            : typeof(ResumoBusViewModel));
                // Any state not listed, including CodigoAutorizacao, falls back to LinhaViewModel.
                default:
                    return typeof(LinhaViewModel);
            }
        }

        private Type GetTypeFretamento()
        {
            switch (_sessionService.SessionState)
            {
                case SessionState.CodigoAutorizacao:
                    return typeof(CodigoAutorizacaoViewModel);
                case SessionState.Destino:
                    return typeof(DestinoViewModel);
                case SessionState.Resumo:
                    // Here Continuar gets no screen of its own: only Finalizar leads to
                    // EmViagemViewModel, and every other summary kind goes to
                    // ResumoFretamentoViewModel.
                    return this._sessionService.TipoResumo == TipoResumo.Finalizar
                            ? typeof(EmViagemViewModel)
                            : typeof(ResumoFretamentoViewModel);
                default:
                    // States not listed, such as Linha or HorarioProgramado, fall back to
                    // CodigoAutorizacaoViewModel.
                    return typeof(CodigoAutorizacaoViewModel);
            }
        }

        #endregion
    }
}
