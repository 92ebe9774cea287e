/*
 * Backs the home screen: the menu list loaded through IHomeService.GetMenu, a greeting with the
 * driver's name and vehicle plate, and a command that ends the session. Tapping an item sets
 * App.isMonitrip before the home service navigates. Ending the session is refused with an alert
 * while a trip is in progress. Otherwise it clears trip, session, home, chat and summary state,
 * then finishes the server session behind a loading dialog. It logs the end of the driver's
 * journey if Monitriip was used and returns to MotoristaViewModel on a cleared back stack.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Resumo.Bus;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Dalnolia.Mobile.Triip;
using Xamarin.Forms;
using ISessionService = Dalnolia.Mobile.Configuracao.ISessionService;

namespace Dalnolia.Mobile.Bus
{
    public class HomeViewModel : BaseListViewModel<MenuItemWrapper>
    {
        #region Private fields

        private readonly IHomeService _homeService;
        private readonly IUserServerSessionService _userServerSessionService;
        private readonly INavigationService _navigationService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly Triip.ISessionService _triipSessionService;
        private readonly ISessionService _sessionService;
        private readonly IDialogService _dialogService;
        private readonly IMensagemService _mensagemService;
        private readonly ILogsANTTMonitriipSharedService _logsMonitriip;
        private readonly Resumo.Bus.ISessionService _busSessionService;

        #endregion

        #region Public properties

        public string Motorista { get; }
        public string Veiculo { get; }

        #endregion

        #region Commands

        public ICommand EncerrarSessaoCommand { get; }

        #endregion

        #region Constructor

        public HomeViewModel(IOpAssistUserSessionService userSessionService, IUserServerSessionService userServerSessionService,
            IHomeService homeService, INavigationService navigationService, Triip.ISessionService triipSessionService,
            IUserInteractionService userInteractionService, IMensagemService mensagemService, ISessionService sessionService,
            IDialogService dialogService, Resumo.Bus.ISessionService busSessionService, ILogsANTTMonitriipSharedService logsMonitriip)
            : base(Resource.AssistenteOperacaoTitle)
        {
            _homeService = homeService;
            _userServerSessionService = userServerSessionService;
            _navigationService = navigationService;
            _triipSessionService = triipSessionService;
            _userInteractionService = userInteractionService;
            _sessionService = sessionService;
            _dialogService = dialogService;
            _mensagemService = mensagemService;
            _busSessionService = busSessionService;
            _logsMonitriip = logsMonitriip;
            // "Nome Motorista" is shown when the session, its driver or the name is null.
            Motorista = "Bem vindo, " + (userSessionService?.Motorista?.Nome ?? "Nome Motorista");
            // "ABC - 1234" is shown when the session, vehicle or plate is null.
            Veiculo = userSessionService?.Veiculo?.Placa ?? "ABC - 1234" ?? "";
            // The Command delegate awaits the async handler, so the command itself returns before
            // the session has finished ending.
            EncerrarSessaoCommand = new Command(async () => await ExecuteEncerrarSessaoCommand());
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Items come straight from the configured mnemonics; no await occurs, so the task
        /// completes immediately.
        /// </summary>
        protected override async Task<IEnumerable<MenuItemWrapper>> GetDataAsync()
        {
            return _homeService.GetMenu();
        }

        protected override async Task ExecuteItemClickCommand(MenuItemWrapper item)
        {
			// Only Taxi turns the flag on; every other item turns it off. On restore,
			// NavigateToLastViewModel sets it only for the stored value "1".
			if(item.Type == MenuItemType.Taxi)
				App.isMonitrip = true;
			else
				App.isMonitrip = false;
			
            await _homeService.NavigateToAsync(item.Type);
        }

        #endregion

        #region Private methods

        private async Task ExecuteEncerrarSessaoCommand()
        {
            if (_triipSessionService.IsViagemEmAndamento)
            {
                await ShowAlert(Resource.FalhaEncerrarSessaoMonitriip);
            }
            else
            {
                // Read before FinalizarViagem runs, so the later logging decision uses the value
                // from before the trip session was finalized.
                var monitriipUtilizado = _triipSessionService.UsuarioUtilizouMonitriip;
                _triipSessionService.FinalizarViagem();
                // Local session, home menu choice, chats and summary data are all cleared before
                // the loading dialog opens and before the server is contacted.
                _sessionService.SetSessionEnded();
                _homeService.SessionEnded();
                _mensagemService.RemoveChats();
                _busSessionService.CleanData();
                await _userInteractionService.OpenLoadingAsync("Finalizando sessão");
                // The server call runs under both the loading dialog and the busy indicator for
                // this view model.
                await _userServerSessionService.FinishUserSession().WithBusyIndicator(this);

                if (monitriipUtilizado)
                {
                    // The journey-end log is written only when Monitriip was used, and it finishes
                    // before the loading dialog closes.
                    await _logsMonitriip.LogFimJornadaMotorista();
                }

                await _userInteractionService.CloseLoadingAsync();
                // Clearing the back stack keeps back navigation from returning to the home screen
                // of the ended session.
                await _navigationService.NavigateAndClearBackStackAsync<MotoristaViewModel>();
            }
        }

        private async Task ShowAlert(string msg)
        {
            // A shared attention title and back button text are used for the alert.
            await _dialogService.AlertAsync(SharedResource.DefaultAttention, msg, SharedResource.DefaultBack);
        }

        #endregion
    }
}
