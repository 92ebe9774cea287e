/*
 * Backs the screen shown while trips are paused. It loads a summary of the session's trips, driver
 * and vehicle through IViagemPausadaService, and turns button presses into session changes, log
 * entries and navigation. Ending a trip closes the whole session when it is the last one;
 * otherwise it stops just that trip and rebuilds the page. Driver and vehicle changes subscribe to
 * a one-shot message before opening the change screen, then refresh the summary when that message
 * arrives.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Triip
{
    public class ViagemPausadaViewModel : BaseItemViewModel<ViagemPausadaWrapper>
    {
        private readonly IViagemPausadaService _viagemPausadaService;
        private readonly IHomeSharedService _homeSharedService;
        private readonly INavigationService _navigationService;
        private readonly IConfiguracaoSharedService _configuracaoSharedService;
        private readonly IUserInteractionService _userInteractionService;
        protected readonly ILogAnttService _logAnttService;
        private readonly ISessionService _sessionService;
        private readonly IMapaViagemService _mapaViagemService;

        public ICommand AdicionarLinhaClickCommand { get; }
        public ICommand TrocarMotoristaClickCommand { get; }
        public ICommand TrocarVeiculoClickCommand { get; }
        public ICommand GerenciarPassageirosClickCommand { get; }
        public ICommand TerminarClickCommand { get; }
        public ICommand ContinuarClickCommand { get; }

        public ViagemPausadaViewModel(IViagemPausadaService viagemPausadaService,
                                        INavigationService navigationService,
                                        IHomeSharedService homeSharedService,
                                        IConfiguracaoSharedService configuracaoSharedService,
                                        IUserInteractionService userInteractionService,
                                        ISessionService sessionService, 
                                        ILogAnttService logAnttService,
                                        IMapaViagemService mapaViagemService) 
            : base(Resource.ViagemTitle)
        {
            _viagemPausadaService = viagemPausadaService;
            _navigationService = navigationService;
            _homeSharedService = homeSharedService;
            _configuracaoSharedService = configuracaoSharedService;
            _userInteractionService = userInteractionService;
            _sessionService = sessionService;
            _logAnttService = logAnttService;
            _mapaViagemService = mapaViagemService;

            TrocarMotoristaClickCommand = new Command(async () => await ExecuteTrocarMotoristaClickCommand());
            TrocarVeiculoClickCommand = new Command(async () => await ExecuteTrocarVeiculoClickCommand());
            GerenciarPassageirosClickCommand = new Command(async () => await ExecuteGerenciarPassageirosClickCommand());
            // Only this command takes a parameter: the row's ViagemEmExecucaoWrapper, matched back
            // to a session trip through its GuidViagem.
            TerminarClickCommand = new Command<ViagemEmExecucaoWrapper>(async (item) => await ExecuteTerminarClickCommand(item));
            ContinuarClickCommand = new Command(async () => await ExecuteContinuarClickCommand());
            AdicionarLinhaClickCommand = new Command(async () => await ExecuteAdicionarLinhaClickCommand());
        }

        protected override async Task<ViagemPausadaWrapper> GetDataAsync()
        {
            // Nothing here is awaited, so the service's synchronous Get builds the summary on the
            // calling thread.
            return _viagemPausadaService.Get();
        }

        public async Task ReloadDataAsync()
        {
            // Navigates to this same view model type while clearing the back stack, so the list is
            // rebuilt and no earlier copy of the page stays behind it.
            await _navigationService.NavigateAndClearBackStackAsync<ViagemPausadaViewModel>();
        }

        private async Task ExecuteAdicionarLinhaClickCommand()
        {
            // No message subscription is made here, unlike the driver and vehicle actions, so this
            // page does not refresh itself after a line is added.
            await _configuracaoSharedService.OpenAdicionarLinha();
        }

        private async Task ExecuteTrocarMotoristaClickCommand()
        {
            // The subscription must exist before the change screen opens so that its confirmation
            // message is caught.
            RegisterUpdateMotorista();
            await _configuracaoSharedService.OpenChangeMotorista();
        }

        private async Task ExecuteTrocarVeiculoClickCommand()
        {
            RegisterUpdateVeiculo();
            await _configuracaoSharedService.OpenChangeVeiculo();
        }

        private async Task ExecuteGerenciarPassageirosClickCommand()
        {
            // viagemIniciada: true opens the start-of-trip screen for a trip already under way, to
            // manage its passengers.
            var parameter = new IniciarViagemParameters(viagemIniciada: true);
            await _navigationService.NavigateToAsync<InicioViagemViewModel>(parameter);
        }

        private async Task ExecuteTerminarClickCommand(ViagemEmExecucaoWrapper item)
        {
            await _userInteractionService.OpenLoadingAsync(Resource.FinalizandoViagem);

            // First throws when no session trip has the pressed row's GuidViagem.
            var viagemParaFinalizar = _sessionService.ViagemEmExecucao.First(w => w.GuidViagem == item.GuidViagem);

            // With one trip left, ending it ends the session: with trips A and B running, ending A
            // takes the else branch, and ending B afterwards takes this one.
            if (_sessionService?.ViagemEmExecucao?.Count() == 1)
            {
                // The final log is written before the session is finalised, while the vehicle and
                // trip data are still in the session; boardings made while paused are released first.
                _logAnttService.AtivarLogBilhetes();
                await _logAnttService.SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem.Fim, _sessionService.Veiculo,
                    viagemParaFinalizar);
                _mapaViagemService.LimparBilhetesViagem();
                _sessionService.FinalizarViagem();
                
                // Home is opened before the loading indicator is closed.
                await _homeSharedService.OpenHomeOpAssistAsync();
                await _userInteractionService.CloseLoadingAsync();
            }
            else
            {
                // Otherwise the session stops only the trip with this GuidViagem, a partial end
                // log is written for it, and the page is reloaded to show what remains.
                _sessionService.PararViagem(viagemParaFinalizar.GuidViagem);
                await LogPartialFimViagemNormalAsync(viagemParaFinalizar);

                await _userInteractionService.CloseLoadingAsync();

                await ReloadDataAsync();
            }
        }

        private async Task ExecuteContinuarClickCommand()
        {
            await _userInteractionService.OpenLoadingAsync(Resource.ContinuarViagem);

            // For a transfer, the session is marked as started, then the end is logged on the
            // previous vehicle and the start on the current one, in that order, for all session
            // trips.
            if (_sessionService.ViagemTransbordo)
            {
                _sessionService.ViagemTransbordoIniciada();
                await LogFimViagemTransbordoAsync();
                await LogInicioViagemTransbordoAsync();
            }

            // Ticket logging is switched on and the summary type set to Finalizar before the
            // in-trip screen replaces the back stack, so there is no way back to this page.
            _logAnttService.AtivarLogBilhetes();
            _sessionService.SetTipoResumo(TipoResumo.Finalizar);
            await _navigationService.NavigateAndClearBackStackAsync<EmViagemViewModel>();
            await _userInteractionService.CloseLoadingAsync();
        }

        void RegisterUpdateMotorista()
        {
            MessagingCenter.Subscribe<IChangeMotorista>(this, "update_motorista_message",
                async sender =>
                {
                    // Unsubscribing first makes the handler one-shot; another change message runs
                    // nothing until the button registers again.
                    MessagingCenter.Unsubscribe<IChangeMotorista>(this, "update_motorista_message");

                    // Journey logs are written only when the matrícula changed: end for the
                    // previous driver, then start for the new one; choosing the same driver writes
                    // none.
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
            MessagingCenter.Subscribe<IChangeVeiculo>(this, "update_veiculo_message",
                async (sender) =>
                {
                    // The session's transfer check runs at each vehicle change; the Continuar
                    // action later branches on ViagemTransbordo.
                    _sessionService.ValidarViagemTransbordo();
                    MessagingCenter.Unsubscribe<IChangeVeiculo>(this, "update_veiculo_message");
                    await ContinuarViagemAsync();
                });
        }

        private async Task ContinuarViagemAsync()
        {
            // Reloads the data through the base class in place, without the navigation that
            // ReloadDataAsync does.
            await base.RefreshDataAsync();
        }

        private async Task LogPartialFimViagemNormalAsync(ViagemEmExecucao viagem)
        {
            // A partial end record for one trip, tied to the current vehicle, used when other
            // trips are still in the session.
            await _logAnttService.SavePartialLogInicioFimViagemRegularAsync(TipoRegistroViagem.Fim, _sessionService.Veiculo, viagem);
        }

        private async Task LogFimViagemNormalAsync(ViagemEmExecucao viagem)
        {
            //Log Fim
            await _logAnttService.SavePartialLogInicioFimViagemRegularAsync(TipoRegistroViagem.Fim, _sessionService.Veiculo, viagem);
        }

        private async Task LogFimViagemTransbordoAsync()
        {
            // The transfer end is tied to VeiculoAnterior, while the start that follows uses the
            // current Veiculo.
            await _logAnttService.SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem.FimTransbordo, _sessionService.VeiculoAnterior, _sessionService.ViagemEmExecucao);
        }

        private async Task LogInicioViagemTransbordoAsync()
        {
            await _logAnttService.SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem.InicioTransbordo, _sessionService.Veiculo, _sessionService.ViagemEmExecucao);
        }
    }
}
