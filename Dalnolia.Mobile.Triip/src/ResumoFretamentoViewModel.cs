/*
 * Drives the charter summary screen. Its TipoResumo stage (Comecar, Continuar, Finalizar) is read
 * from the session and decides what the trip button does. The change-driver and change-vehicle
 * commands subscribe to a one-shot MessagingCenter message before opening their change screen.
 * When that message arrives, the handler writes shift logs or re-validates the session, switches
 * the stage to Continuar and reloads the summary. The trip button writes the logs that match the
 * stage, sets the stage to Finalizar in both the view model and the session, and navigates to the
 * in-trip screen behind a loading dialog.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public class ResumoFretamentoViewModel : BaseItemViewModel<ResumoFretamentoWrapper>
    {
        private readonly IResumoFretamentoService _resumoFretamentoService;
        protected readonly ISessionService _sessionService;
        protected readonly ILogAnttService _logAnttService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IConfiguracaoSharedService _configuracaoSharedService;
        private readonly INavigationService _navigationService;

        public ICommand TrocarMotoristaClickCommand { get; }
        public ICommand TrocarVeiculoClickCommand { get; }
        public ICommand ViagemClickCommand { get; }

        private TipoResumo _tipoResumo;

        /// <summary>
        /// SetProperty raises the change notification for the view. The session keeps its own copy,
        /// so any code that changes the stage also calls SetTipoResumo.
        /// </summary>
        public TipoResumo TipoResumo
        {
            get => _tipoResumo;
            set => SetProperty(ref _tipoResumo, value);
        }

        public ResumoFretamentoViewModel(IResumoFretamentoService resumoFretamentoService
            , ISessionService sessionService
            , ILogAnttService logAnttService
            , IUserInteractionService userInteractionService
            , IConfiguracaoSharedService configuracaoSharedService
            , INavigationService navigationService) : base(Resource.ViagemTitle)
        {
            _resumoFretamentoService = resumoFretamentoService;
            _sessionService = sessionService;
            _logAnttService = logAnttService;
            _userInteractionService = userInteractionService;
            _configuracaoSharedService = configuracaoSharedService;
            _navigationService = navigationService;

            TrocarMotoristaClickCommand = new Command(async () => await ExecuteTrocarMotoristaClickCommand());
            TrocarVeiculoClickCommand = new Command(async () => await ExecuteTrocarVeiculoClickCommand());
            ViagemClickCommand = new Command(async () => await ExecuteViagemClickCommandAsync());

            // Reading the stage from the session lets a reopened screen resume at the step the
            // trip had reached.
            TipoResumo = _sessionService.TipoResumo;
        }

        public async Task LogFimViagemTransbordoAsync()
        {
            // The end of the transshipment leg is logged against the previous vehicle, while the
            // new leg in LogInicioViagemTransbordoAsync uses the current one.
            await _logAnttService.SaveLogInicioFimViagemFretamentoAsync(TipoRegistroViagem.FimTransbordo, _sessionService.VeiculoAnterior);
        }

        public async Task LogInicioViagemNormalAsync()
        {
            // A normal start logs two things: the trip start for the current vehicle and the
            // work-shift start for the current driver.
            await _logAnttService.SaveLogInicioFimViagemFretamentoAsync(TipoRegistroViagem.Inicio, _sessionService.Veiculo);
            await _logAnttService.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Inicio, _sessionService.Motorista);
        }

        public async Task LogInicioViagemTransbordoAsync()
        {
            await _logAnttService.SaveLogInicioFimViagemFretamentoAsync(TipoRegistroViagem.InicioTransbordo, _sessionService.Veiculo);
        }

        private void RegisterUpdateMotorista()
        {
            MessagingCenter.Subscribe<IChangeMotorista>(this, "update_motorista_message", async (sender) =>
            {
                // Unsubscribing first makes the handler run once for each opened change screen.
                // Each button press subscribes again.
                MessagingCenter.Unsubscribe<IChangeMotorista>(this, "update_motorista_message");

                // The shift end and start pair is logged only when the registration number
                // changed, so choosing the same driver again writes no shift logs.
                if (_sessionService.MotoristaAnterior.Matricula != _sessionService.Motorista.Matricula)
                {
                    await _logAnttService.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Fim, _sessionService.MotoristaAnterior);
                    await _logAnttService.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Inicio, _sessionService.Motorista);
                }

                await ContinuarViagemAsync();
            });
        }

        private void RegisterUpdateVeiculo()
        {
            MessagingCenter.Subscribe<IChangeVeiculo>(this, "update_veiculo_message", async (sender) =>
            {
                MessagingCenter.Unsubscribe<IChangeVeiculo>(this, "update_veiculo_message");

                _sessionService.ValidarViagemTransbordo();

                await ContinuarViagemAsync();
            });
        }

        protected override async Task<ResumoFretamentoWrapper> GetDataAsync()
        {
            // The service call is synchronous, so the returned task has already completed.
            return _resumoFretamentoService.Get();
        }

        private async Task ContinuarViagemAsync()
        {
            // The stage is set and saved before the refresh, so the next trip-button press takes
            // the Continuar branch.
            TipoResumo = TipoResumo.Continuar;
            _sessionService.SetTipoResumo(TipoResumo);

            await RefreshDataAsync();
        }

        private async Task ExecuteTrocarVeiculoClickCommand()
        {
            // The subscription is made before the change screen opens, so the message sent when
            // the change is confirmed is not missed.
            RegisterUpdateVeiculo();

            await _configuracaoSharedService.OpenChangeVeiculo();
        }

        private async Task ExecuteTrocarMotoristaClickCommand()
        {
            RegisterUpdateMotorista();

            await _configuracaoSharedService.OpenChangeMotorista(null);
        }

        public async Task ExecuteViagemClickCommandAsync()
        {
            switch (TipoResumo)
            {
                case TipoResumo.Comecar:
                    await _userInteractionService.OpenLoadingAsync(Resource.IniciandoViagem);
                    await LogInicioViagemNormalAsync();
                    break;
                case TipoResumo.Continuar:
                    await _userInteractionService.OpenLoadingAsync(Resource.ContinuarViagem);
                    // In the Continuar stage, logs are written only for a transshipment trip.
                    // Otherwise the flow goes straight on to navigation.
                    if (_sessionService.ViagemTransbordo)
                    {
                        _sessionService.ViagemTransbordoIniciada();
                        await LogFimViagemTransbordoAsync();
                        await LogInicioViagemTransbordoAsync();
                    }
                    break;
                default:
                    break;
            }

            // Every branch, including the default, leaves the stage at Finalizar and saves it to
            // the session.
            TipoResumo = TipoResumo.Finalizar;
            _sessionService.SetTipoResumo(TipoResumo);

            await _navigationService.NavigateToAsync<EmViagemViewModel>();

            // The loading dialog closes only after navigation to EmViagemViewModel has finished.
            await _userInteractionService.CloseLoadingAsync();
        }
    }
}
