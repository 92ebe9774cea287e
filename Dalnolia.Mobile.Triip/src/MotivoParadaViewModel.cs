/*
 * Shows the stop reasons from IMotivoParadaService and acts on the one the driver picks. An
 * ordinary reason is logged and the trip is resumed at once. A driver or vehicle change first
 * opens the matching change screen, then waits for a MessagingCenter message before logging the
 * stop and resuming. The terminate command instead logs the end of the trip and returns to the
 * home screen. Each path opens a loading overlay, and the last step of that path closes it.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Triip
{
    public class MotivoParadaViewModel : BaseListViewModel<MotivoParadaWrapper>
    {
        private readonly IMotivoParadaService _motivoParadaService;
        private readonly INavigationService _navigationService;
        private readonly ISessionService _sessionService;
        private readonly ILogAnttService _logAnttService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IHomeSharedService _homeSharedService;
        private readonly IMapaViagemService _mapaViagemService;
        private readonly IConfiguracaoSharedService _configuracaoSharedService;

        public TipoAplicacao TipoAplicacao { get; }

        public System.Windows.Input.ICommand TerminarClickCommand { get; set; }

        public MotivoParadaViewModel(IMotivoParadaService motivoParadaService,
                                     INavigationService navigationService,
                                     ISessionService sessionService,
                                     ILogAnttService logAnttService,
                                     IUserInteractionService userInteractionService,
                                     IHomeSharedService homeSharedService,
                                     IMapaViagemService mapaViagemService,
                                     IConfiguracaoSharedService configuracaoSharedService) : base(Resource.MotivoParadaTitle)

        {
            _motivoParadaService = motivoParadaService;
            _navigationService = navigationService;
            _sessionService = sessionService;
            _logAnttService = logAnttService;
            _userInteractionService = userInteractionService;
            _homeSharedService = homeSharedService;
            _mapaViagemService = mapaViagemService;
            _configuracaoSharedService = configuracaoSharedService;

            // Captured once at construction; ContinuarViagemAsync reads the session's current
            // value instead.
            TipoAplicacao = _sessionService.TipoAplicacao;
            TerminarClickCommand = new Xamarin.Forms.Command(async () => await ExecuteTerminarClickCommand());
        }

        private async Task ExecuteTerminarClickCommand()
        {
            await _userInteractionService.OpenLoadingAsync(Resource.FinalizandoViagem);


            // The end-of-trip log is written with the session's vehicle before the session
            // finishes the trip.
            await _logAnttService.SaveLogInicioFimViagemFretamentoAsync(TipoRegistroViagem.Fim, _sessionService.Veiculo);
            _sessionService.FinalizarViagem();

            await _homeSharedService.OpenHomeOpAssistAsync();
            await _userInteractionService.CloseLoadingAsync();
        }

        /// <summary>
        /// No await runs here, so the service list is returned synchronously and wrapped in a
        /// completed task.
        /// </summary>
        protected override async Task<IEnumerable<MotivoParadaWrapper>> GetDataAsync() =>  _motivoParadaService.Get(); 

        /// <summary>
        /// The two change reasons do not log or resume here; their message handlers do that once
        /// the change screen reports back.
        /// </summary>
        protected override async Task ExecuteItemClickCommand(MotivoParadaWrapper item)
        {
            switch (item.Id)
            {
                case CodigoMotivoParada.TrocaProgramadaVeículo:
                    await TrocarVeiculo();
                    break;
                case CodigoMotivoParada.TrocarMotorista:
                    await TrocarMotorista();
                    break;
                default:
                    // This overlay stays open until ContinuarViagemAsync closes it after
                    // navigating.
                    await _userInteractionService.OpenLoadingAsync(Resource.CarregandoDados);
                    await _logAnttService.SaveLogDetectorParada(item.Id);
                    await ContinuarViagemAsync();
                    break;
            }
        }


        private async Task TrocarMotorista()
        {
            RegisterUpdateMotorista();
            // The handler is registered before the screen opens, so a change reported right away
            // is not missed.
            await _configuracaoSharedService.OpenChangeMotorista(null);
        }

        private void RegisterUpdateMotorista()
        {
            Xamarin.Forms.MessagingCenter.Subscribe<IChangeMotorista>(this, "update_motorista_message", async (sender) =>
            {
                // Unsubscribing first makes the handler run once for each registration, even if
                // the message is sent again.
                Xamarin.Forms.MessagingCenter.Unsubscribe<IChangeMotorista>(this, "update_motorista_message");
                await _userInteractionService.OpenLoadingAsync(Resource.CarregandoDados);
                // Journey logs are written only when the matrícula actually changed: the previous
                // driver's journey is ended before the new driver's journey is started.
                if (_sessionService.MotoristaAnterior.Matricula != _sessionService.Motorista.Matricula)
                {
                    await _logAnttService.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Fim, _sessionService.MotoristaAnterior);
                    await _logAnttService.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Inicio, _sessionService.Motorista);
                }
                // The stop is logged as a scheduled stop whether or not the driver changed.
                await _logAnttService.SaveLogDetectorParada(CodigoMotivoParada.ParadaProgramada);
                await ContinuarViagemAsync();
            });
        }

        private async Task TrocarVeiculo()
        {
            RegisterUpdateVeiculo();
            await _configuracaoSharedService.OpenChangeVeiculo();
        }

        private void RegisterUpdateVeiculo()
        {
            Xamarin.Forms.MessagingCenter.Subscribe<IChangeVeiculo>(this, "update_veiculo_message", async (sender) =>
            {
                await _userInteractionService.OpenLoadingAsync(Resource.CarregandoDados);
                // The transbordo check runs before unsubscribing and before the vehicle-change
                // stop is logged.
                _sessionService.ValidarViagemTransbordo();

                Xamarin.Forms.MessagingCenter.Unsubscribe<IChangeVeiculo>(this, "update_veiculo_message");

                await _logAnttService.SaveLogDetectorParada(CodigoMotivoParada.TrocaProgramadaVeículo);
                await ContinuarViagemAsync();
            });
        }

        /// <summary>
        /// Marks the summary as a continuation, then clears the navigation back stack so the reason
        /// screen cannot be returned to.
        /// </summary>
        private async Task ContinuarViagemAsync()
        {
            _sessionService.SetTipoResumo(TipoResumo.Continuar);

            // For an application type other than Bus or Fretamento, no navigation happens, but the
            // loading overlay is still closed.
            switch (_sessionService.TipoAplicacao)
            {
                case TipoAplicacao.Bus:
                    await _navigationService.NavigateAndClearBackStackAsync<ViagemPausadaViewModel>(null);
                    break;

                case TipoAplicacao.Fretamento:
                    await _navigationService.NavigateAndClearBackStackAsync<ResumoFretamentoViewModel>(null);
                    break;
            }
            await _userInteractionService.CloseLoadingAsync();
        }
    }
}
