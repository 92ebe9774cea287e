/*
 * Backs the trip-start screen. It loads the trip's tickets from the server when the device is
 * connected, and shows a boarding summary that the ticket service builds. It reloads that summary
 * whenever a boarding message arrives. The ticket command waits for one boarding/disembark message
 * and then opens the ticket list, and the barcode command opens the reading screen. The start
 * command either just goes back, when the trip was already started, or logs the trip start, marks
 * the trip as started in the session and replaces the navigation stack with the in-trip screen.
 * The loading overlay opened in InitializeAsync and InserirBilhete is closed in OnDataLoadedAsync.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public class InicioViagemViewModel : BaseItemViewModel<ResumoEmarqueWrapper>
    {
        #region Services
        private readonly IBilheteService _bilheteService;
        private readonly INavigationService _navigationService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IConnectivityService _connectivityService;
        protected readonly ILogAnttService _logAnttService;
        protected readonly ISessionService _sessionService;
        #endregion

        #region Properties
        /// <summary>
        /// Set only from the navigation parameters. When true, the title shows the paused text and
        /// the start command only navigates back.
        /// </summary>
        public bool ViagemIniciada { get; private set; }
        public ICommand BilheteClickCommand { get; }
        public ICommand ComecarClickCommand { get; }
        public ICommand LerCodigoBarrasClickCommand { get; }
        #endregion

        #region Constructor
        public InicioViagemViewModel(IBilheteService bilheteService,
            INavigationService navigationService,
            IUserInteractionService userInteractionService,
            IConnectivityService connectivityService,
            ILogAnttService logAnttService,
            ISessionService sessionService) : base(Resource.ViagemTitle)
        {
            _bilheteService = bilheteService;
            _navigationService = navigationService;
            _userInteractionService = userInteractionService;
            _connectivityService = connectivityService;
            _logAnttService = logAnttService;
            _sessionService = sessionService;

            BilheteClickCommand = new Command<TipoBilhete>(async
                item => { await ExecuteBilheteClickCommand(item); });

            LerCodigoBarrasClickCommand = new Command(async
                () => { await ExecuteLerCodigoBarrasClickCommand(); });

            ComecarClickCommand = new Command(async
                () => { await ExecuteComecarClickCommand(); });

            // Stays active until the start command runs or the finalizer runs. Each
            // "update_embarques" message logs its tickets and refreshes the summary through
            // InserirBilhete.
            MessagingCenter.Subscribe<IUpdateEmbarques>(this, "update_embarques", sender =>
            {
                this.InserirBilhete(sender);
            });
        }

        /// <summary>
        /// The subscription is removed when this screen is left with its main action, and at the
        /// latest in the finalizer.
        /// </summary>
        ~InicioViagemViewModel()
        {
            MessagingCenter.Unsubscribe<IUpdateEmbarques>(this, "update_embarques");
        }
        #endregion

        #region OverridedMethods
        public override async Task InitializeAsync(object navigationData)
        {
            // Null or any other parameter type skips the flag handling and goes straight to
            // loading.
            if (navigationData is IniciarViagemParameters parameters)
            {
                ViagemIniciada = parameters.ViagemInciada;

                if (ViagemIniciada)
                {
                    Title = Resource.ViagemPausada;
                }

                // Raised by hand because the private setter sends no change notification.
                RaisePropertyChanged(nameof(ViagemIniciada));
            }

            await InitializeAsync();
        }

        public override async Task InitializeAsync()
        {
            try
            {
                //Carregamento dos bilhetes da viagem iniciada
                if (_connectivityService.IsConnected)
                {
                    // This overlay stays open until OnDataLoadedAsync closes it after the base has
                    // loaded the data.
                    await _userInteractionService.OpenLoadingAsync(Resource.CarregandoDados);
                    await _bilheteService.LoadBilhetesFromServer().WithBusyIndicator();
                }
            }
            finally
            {
                // In finally so that base initialization still runs when the server load throws;
                // the exception then propagates.
                await base.InitializeAsync();
            }
        }

        protected override async Task<ResumoEmarqueWrapper> GetDataAsync()
        {
            // Returns the service's current summary synchronously; nothing is awaited.
            return _bilheteService.GetResumo();
        }

        private async Task ExecuteBilheteClickCommand(TipoBilhete tipo)
        {
            // Armed before navigating, so that the first boarding message sent while the ticket
            // list is open refreshes this summary.
            UpdateDataMessage();
            await _navigationService.NavigateToAsync<ListaBilhetesViewModel>(new ListaBilhetesParameters(tipo));
        }

        private async Task ExecuteLerCodigoBarrasClickCommand()
        {
            await _navigationService.NavigateToAsync<LeituraBilheteViewModel>();

        }

        private async Task ExecuteComecarClickCommand()
        {
            // Removed on both branches, so this screen stops reacting to updates once it is left
            // this way.
            MessagingCenter.Unsubscribe<IUpdateEmbarques>(this, "update_embarques");
            if (ViagemIniciada)
            {
                await _navigationService.NavigateBackAsync();
            }
            else
            {
                await _userInteractionService.OpenLoadingAsync(Resource.IniciandoViagem);

                // A null list and an empty list both lead to the full start log. For example, one
                // trip already in execution leads to the partial log instead.
                if (_sessionService.ViagemEmExecucao?.Any() == true)
                {
                    await LogPartialInicioViagemNormalAsync();
                }
                else
                {
                    await LogInicioViagemNormalAsync();
                }

                // Runs only after the start log has been saved, and before ticket logging is
                // enabled.
                _sessionService.IniciarViagem();
                _logAnttService.AtivarLogBilhetes();

                _sessionService.SetTipoResumo(TipoResumo.Finalizar);
                // Clears the back stack, so the user cannot return to this screen from the in-trip
                // view.
                await _navigationService.NavigateAndClearBackStackAsync<EmViagemViewModel>();

                // Closed only after navigation, so the overlay covers the whole start sequence.
                await _userInteractionService.CloseLoadingAsync();
            }
        }
        #endregion

        protected override async Task OnDataLoadedAsync()
        {
            await base.OnDataLoadedAsync();

            await _userInteractionService.CloseLoadingAsync();
        }

        #region Private
        #region Mensagens
        private void UpdateDataMessage()
        {
            // Removing first keeps repeated ticket clicks from stacking duplicate handlers.
            MessagingCenter.Unsubscribe<IEmbarqueDesembarque>(this, "embarque_desembarque_passageiro");

            MessagingCenter.Subscribe<IEmbarqueDesembarque>(this, "embarque_desembarque_passageiro", sender =>
            {
                // One-shot: the handler removes itself before it processes its message.
                MessagingCenter.Unsubscribe<IEmbarqueDesembarque>(this, "embarque_desembarque_passageiro");

                this.InserirBilhete(sender);
            });
        }

        private void InserirBilhete(IEmbarqueDesembarque sender)
        {
            // Marshalled to the main thread because it opens the overlay and refreshes bound data.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _userInteractionService.OpenLoadingAsync(Resource.CarregandoDados);

                // `is true` treats a null ticket list the same as an empty one, so nothing is
                // logged.
                if (sender.Bilhetes?.Any() is true)
                {
                    await _logAnttService.SaveLogBilheteEmbarqueAsync(sender.Bilhetes, sender.TipoBilhete, sender.TipoEntrada);
                }

                //Recarrega os dados na tela de resumo
                await RefreshDataAsync();
            });
        }
        #endregion

        private async Task LogPartialInicioViagemNormalAsync()
        {
            // Wraps the session's edited trip fields into a single-element array for the partial
            // start log.
            await _logAnttService.SavePartialLogInicioFimViagemRegularAsync(TipoRegistroViagem.Inicio, _sessionService.Veiculo, new[] { new ViagemEmExecucao()
            {
                Programacoes = _sessionService.ProgramacoesEmEdicaoCodigo,
                TipoViagem = _sessionService.TipoViagem,
                DataHoraViagem = _sessionService.DataHoraViagem,
                GuidViagem = _sessionService.GuidViagemEmEdicao
            } });
        }

        private async Task LogInicioViagemNormalAsync()
        {
            await _logAnttService.SaveLogInicioFimViagemRegularAsync(TipoRegistroViagem.Inicio, _sessionService.Veiculo, new[] { new ViagemEmExecucao()
            {
                Programacoes = _sessionService.ProgramacoesEmEdicaoCodigo,
                TipoViagem = _sessionService.TipoViagem,
                DataHoraViagem = _sessionService.DataHoraViagem,
                GuidViagem = _sessionService.GuidViagemEmEdicao
            } });

            // Only the full start log also records the start of the driver's work journey; the
            // partial path skips it.
            await _logAnttService.SaveLogJornadaTrabalhoMotoristaAsync(TipoRegistroEvento.Inicio, _sessionService.Motorista);
        }
        #endregion
    }

    /// <summary>
    /// Holds the summary counts and the last-update value as display strings, together with the
    /// summary type.
    /// </summary>
    public class ResumoEmarqueWrapper
    {
        public string Passagens { get; set; }
        public string Embarques { get; set; }
        public string Linha { get; set; }
        public TipoResumo TipoResumo { get; set; }
        public string UltimaAtualizacao { get; set; }
    }
}
