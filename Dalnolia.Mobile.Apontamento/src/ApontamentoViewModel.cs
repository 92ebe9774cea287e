/*
 * Drives one data-entry step of a macro tree: it loads the element awaiting a value, offers either
 * a filterable list of valid values or a free-text box, and confirms the entry. A confirm first
 * runs flag checks on the element (server query, driver change, unload rules) and then stores the
 * value through the apontamento service. It then either reloads for the next step or hands off a
 * finished macro. The one-way `_flagsValidadas` latch lets follow-up confirms skip the checks:
 * after a driver change, after a QR ticket read, or after a retry. Single-use MessagingCenter
 * subscriptions carry the results of the QR reader, the driver-change screen and corrupt-macro
 * notices. Events from the external navigator app are also recorded as apontamentos and answered
 * with a broadcast.
 */
using Xamarin.Forms;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Dalnolia.Mobile.Shared;

namespace Dalnolia.Mobile.Apontamento
{
    /// <summary>
    /// `Item` is the tree element currently awaiting a value, and `Items` is the subset of its
    /// valid values that passes `TextFilter`.
    /// </summary>
    public class ApontamentoViewModel : BaseItemViewModel<CampoParaApontarWrapper>, IStatusMacro
    {
        private readonly IApontamentoService _apontamentoService;
        private readonly IOpAssistUserSessionService _userSessionService;
        private readonly IDialogService _dialogService;
        private readonly IAnalyticsService _analyticsService;
        private readonly INavigationService _navigationService;
        private readonly IConfiguracaoSharedService _configuracaoSharedService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IAvlInfoService _avlInfoService;
        private readonly IApontamentoStatusService _apontamentoStatusService;
        private readonly IThirdPartyAppService _thirdPartyAppService;
        private readonly IBroadcastSenderService _broadcastSenderService;

        private string _descricaoAtividade;
        private bool _isValorValido;
        private bool? _showSearch;
        private bool _hasGerundio;
        private string _textFilter;
        private int _maxLenghtCampo;
        private string _valorCampo;
        /// <summary>
        /// Used as the input length when the element has no mask, and restored after every stored
        /// value.
        /// </summary>
        private const int DEFAULT_MAX_LENGHT = 99;
        /// <summary>
        /// Copied from `Item` on each load; when set, the confirm stores an empty value with the
        /// function-list marker instead of the entered value.
        /// </summary>
        private bool _isListaFuncoes;
        /// <summary>
        /// Latch: while false, a confirm runs `ValidarFlagsCampoApontado` first. It is cleared on
        /// every data load and set once the checks complete without an early return.
        /// </summary>
        private bool _flagsValidadas;
        /// <summary>
        /// True while a driver change is pending; a confirm that sees it stops without storing
        /// anything.
        /// </summary>
        private bool _isFlagMotorista;
        /// <summary>
        /// Set when an unload-flagged value is chosen in the Full app while the AVL link is down;
        /// the confirm then stops without storing.
        /// </summary>
        private bool _isFlagFinalizacao;
        private bool _isFlagDescarga;
        private bool _isQrCodeRead;

        /// <summary>
        /// Failed server queries so far for the current field; a retry is offered only while this
        /// stays below 3.
        /// </summary>
        private int _countConsultas;

        public ICommand ItemClickCommand { get; }

        public ICommand LerQrCodeCommand { get; }

        public ICommand AbrirNavegadorCommand { get; }

        public string DescricaoAtividade
        {
            get => _descricaoAtividade;
            private set => SetProperty(ref _descricaoAtividade, value);
        }

        public bool IsValorValido
        {
            get => _isValorValido;
            private set => SetProperty(ref _isValorValido, value);
        }

        public bool? ShowSearch
        {
            get => _showSearch;
            private set => SetProperty(ref _showSearch, value);
        }

        public bool HasGerundio
        {
            get => _hasGerundio;
            private set => SetProperty(ref _hasGerundio, value);
        }

        public string TextFilter
        {
            get => _textFilter;
            // Each change clears `Items` and refills it from the element's full list of valid
            // values, so the filter can widen again as well as narrow. An element without valid
            // values leaves `Items` empty.
            set
            {
                SetProperty(ref _textFilter, value);
                Items?.Clear();
                if (Item?.ValoresValidosElemento?.Any() == true)
                    Items.AddRange(Item.ValoresValidosElemento.Where(e => e.Descricao.IgnoreCase(_textFilter)));
            }
        }

        public int MaxLengthCampo
        {
            get => _maxLenghtCampo;
            private set => SetProperty(ref _maxLenghtCampo, value);
        }

        public string ValorCampo
        {
            get => _valorCampo;
            set => SetProperty(ref _valorCampo, value);
        }

        /// <summary>
        /// Not cached: each read asks the configuration service again.
        /// </summary>
        public bool HasNavegador
        {
            get => _configuracaoSharedService.PossuiNavegador();
        }

        public ObservableCollection<ElementoArvoreWrapper> Items { get; }

        public string SearchPlaceholder => Resource.ApontamentosBuscaValorValido;

        public ApontamentoViewModel(IApontamentoService apontamentoService,
                                    IOpAssistUserSessionService userSessionService,
                                    IDialogService dialogService,
                                    INavigationService navigationService,
                                    IAnalyticsService analyticsService,
                                    IConfiguracaoSharedService configuracaoSharedService,
                                    IUserInteractionService userInteractionService,
                                    IAvlInfoService avlInfoService,
                                    IThirdPartyAppService thirdPartyAppService,
                                    IApontamentoStatusService apontamentoStatusService,
                                    IBroadcastSenderService broadcastSenderService)
            : base(Resource.ApontamentosTitle)
        {
            _apontamentoService = apontamentoService;
            _userSessionService = userSessionService;
            _dialogService = dialogService;
            _navigationService = navigationService;
            _analyticsService = analyticsService;
            _configuracaoSharedService = configuracaoSharedService;
            _userInteractionService = userInteractionService;
            _avlInfoService = avlInfoService;
            _apontamentoStatusService = apontamentoStatusService;
            _thirdPartyAppService = thirdPartyAppService;
            _broadcastSenderService = broadcastSenderService;

            // The tapped valid value is passed straight to the confirm, so list taps and free-text
            // confirms share one path.
            ItemClickCommand = new Command<ElementoArvoreWrapper>(async (item) => await ExecuteConfirmValueCommand(item));
            LerQrCodeCommand = new Command(async () => await ExecuteLerQrCodeCommand());
            AbrirNavegadorCommand = new Command(async () => await ExecuteAbrirNavegadorCommand());

            Items = new ObservableCollection<ElementoArvoreWrapper>();

            IoCContainer.Instance.Resolve<ILocationService>().InitLocationManager(TimeSpan.FromSeconds(5));

            // Single use: the handler unsubscribes before navigating, so a second corrupt-macro
            // message cannot start another navigation.
            MessagingCenter.Subscribe<IStatusMacro>(this, "macro_corrompida", async (sender) =>
            {
                MessagingCenter.Unsubscribe<IStatusMacro>(this, "macro_corrompida");
                await ProcessarMacroCorrompida();
            });

            // An event matching the one recorded last by the status service is not recorded again,
            // but the broadcast reply below is still sent for it. When the service returns an
            // element, the finish check decides between the next step and macro completion.
            MessagingCenter.Subscribe<INavegadorEvento, string>(this, "navegador_event_receiver", async (sender, arg) =>
            {
                if (_apontamentoStatusService.LastApontamentoEvento != arg)
                {
                    var elemento = await _apontamentoService.RealizarApontamentoEvento(arg);
                    if (elemento != null)
                    {
                        await ValidarMacroFinalizada(elemento);
                    }
                }

                ReplyBroadcast(arg);
            });

            // Placeholder limit until the first element is loaded.
            MaxLengthCampo = DEFAULT_MAX_LENGHT;
        }

        /// <summary>
        /// Runs only when the garbage collector reclaims the object; this is the only place the
        /// navigator-event subscription is removed.
        /// </summary>
        ~ApontamentoViewModel()
        {
            MessagingCenter.Unsubscribe<ILerQrCodeComplete>(this, typeof(ILerQrCodeComplete).Name);
            MessagingCenter.Unsubscribe<IStatusMacro>(this, typeof(IStatusMacro).Name);
            MessagingCenter.Unsubscribe<IChangeMotorista>(this, typeof(IChangeMotorista).Name);
            MessagingCenter.Unsubscribe<INavegadorEvento, string>(this, "navegador_event_receiver");
        }

        /// <summary>
        /// A macro in progress is restored before the tree for the session's operation is loaded,
        /// and only then does base initialization run. `int.Parse` throws if `IdOperacao` is not a
        /// number.
        /// </summary>
        public override async Task InitializeAsync()
        {
            if (_apontamentoService.HasMacroEmAndamento())
                await _apontamentoService.LoadMacroEmAndamento();

            await _apontamentoService.GetArvoreMacroAsync(int.Parse(_userSessionService.IdOperacao)).WithBusyIndicator(this);

            await base.InitializeAsync();
        }

        /// <summary>
        /// Clears the latch and the pending-driver flag on every load, so each new element gets its
        /// own flag checks.
        /// </summary>
        protected override async Task OnDataLoadedAsync()
        {
            await base.OnDataLoadedAsync();
            _isListaFuncoes = Item.IsListaFuncoes;
            _flagsValidadas = false;
            _isFlagMotorista = false;

            // `Title` is bound to the UI, so it is set on the main thread; function-list elements
            // get a fixed title instead of the element description.
            Device.BeginInvokeOnMainThread(() =>
            {
                Title = Item.IsListaFuncoes
                    ? Resource.ApontamentosListaFuncoes
                    : Item.ElementoArvore.Descricao;
            });

            // A null list yields null, and null > 0 is false, so elements without valid values use
            // the free-text box.
            IsValorValido = Item.ValoresValidosElemento?.Count > 0;

            // The search box appears only above three values: four values show it, three or a null
            // list do not.
            ShowSearch = Item.ValoresValidosElemento?.Count > 3;

            // The field is limited to the mask length. With no mask the default limit applies.
            MaxLengthCampo = string.IsNullOrEmpty(Item?.ElementoArvore?.Mascara) ? DEFAULT_MAX_LENGHT : Item.ElementoArvore.Mascara.Length;

            // Resets the filter and rebuilds `Items` for the newly loaded element.
            TextFilter = string.Empty;
        }

        /// <summary>
        /// Runs the flag rules for the element being confirmed. Returning normally with
        /// `_flagsValidadas` still false means the caller proceeds to store. The state flags tell
        /// the caller to stop.
        /// </summary>
        private async Task ValidarFlagsCampoApontado(ElementoArvoreWrapper elemento)
        {
            // Field elements may carry the server-query flag and the driver flag.
            if (elemento.TipoElemento == TipoElemento.Campo.ToString())
            {
                if (elemento.Flags?.Any(f => f == (int)Flags.ConsultaServidor) == true)
                {
                    await _userInteractionService.OpenLoadingAsync(Resource.ApontamentosDialogConsultaContent);

                    // The query sends the value and position of `Item.ElementoArvore`, not of the
                    // element passed in.
                    var retorno = await _apontamentoService.SendConsultaServidorAsync(Item?.ElementoArvore?.Valor, Item?.ElementoArvore?.Posicao).WithBusyIndicator(this);

                    await _userInteractionService.CloseLoadingAsync();

                    _analyticsService.RegisterEvent("Enviou Apontamento Consulta");

                    // A missing response, a failed call and a negative validation are all treated
                    // as one failure.
                    if (retorno?.Success != true || retorno?.Data?.Valido != true)
                    {
                        _analyticsService.RegisterEvent("Falha Apontamento Consulta");
                        var button = await _dialogService.AlertAsync(
                            Resource.ApontamentosDialogConsultaTitle,
                            Resource.ApontamentosDialogConsultaError,
                            SharedResource.DefaultRetry,
                            SharedResource.DefaultContinue);
                        _countConsultas++;
                        // Retry recurses and returns, so only the innermost call finishes the
                        // checks. With three failures and Retry each time, the third failure makes
                        // the count 3 and falls through as if Continue had been pressed.
                        if (button && _countConsultas < 3)
                        {
                            await ValidarFlagsCampoApontado(elemento);
                            return;
                        }
                    }
                    else
                    {
                        // On success the returned text is shown, and the method returns before the
                        // driver check and before the latch is set.
                        await _dialogService.AlertAsync(Resource.ApontamentosDialogConsultaSuccess, retorno?.Data?.Retorno, SharedResource.DefaultContinue);
                        return;
                    }

                    retorno = null;
                }

                // Reached after a final failure or when no query is needed; the retry count starts
                // over for the next field.
                _countConsultas = 0;

                // For a driver-flagged field, the entered registration is compared with the
                // session driver.
                _isFlagMotorista = elemento.Flags?.Any(f => f == (int)Flags.Motorista) == true;
                if (_isFlagMotorista)
                {
                    await ValidarMudancaMotorista(Item.ElementoArvore.Valor);
                }
            }

            // Valid-value elements may carry the unload flag, which is checked against the app
            // type and the AVL connection.
            if (elemento.TipoElemento == TipoElemento.ValorValido.ToString())
            {
                _isFlagFinalizacao = false;
                _isFlagDescarga = false;

                if (elemento.Flags?.Any(f => f == (int)Flags.Descarga) == true &&
                    _userSessionService.AppType == "Full" &&
                    !_avlInfoService.IsConnected)
                {
                    await _dialogService.AlertAsync(Resource.ApontamentosDialogFinalizacaoTitle,
                        Resource.ApontamentosDialogFinalizacaoMessage,
                        SharedResource.DefaultContinue);

                    // Returning here leaves the latch unset, and the caller stops on
                    // `_isFlagFinalizacao`, so nothing is stored.
                    _isFlagFinalizacao = true;
                    return;
                }
            }

            // Reached only without an early return; marks the checks as done for the rest of this
            // element.
            _isQrCodeRead = false;
            _flagsValidadas = true;
        }

        protected override async Task<CampoParaApontarWrapper> GetDataAsync()
        {
            return await _apontamentoService.GetElementoParaApontarAsync();
        }

        /// <summary>
        /// A different registration opens the driver-change screen, and the confirm resumes from
        /// its reply. The same registration clears the pending flag so the confirm goes on to
        /// store.
        /// </summary>
        private async Task ValidarMudancaMotorista(string matricula)
        {
            if (matricula != _userSessionService.Motorista.Matricula)
            {
                // The reply listener is registered before the screen opens.
                ReceberTrocaMotorista();
                await _configuracaoSharedService.OpenChangeMotorista(matricula);
            }
            else
            {
                _isFlagMotorista = false;
            }
        }

        private void ReceberTrocaMotorista()
        {
            MessagingCenter.Subscribe<IChangeMotorista>(this, "update_motorista_message", async (sender) =>
            {
                MessagingCenter.Unsubscribe<IChangeMotorista>(this, "update_motorista_message");
                // The session's driver registration goes into the input box, which the confirm
                // copies into the field value, and the value is confirmed again. The flags were
                // already checked, so the registration is stored.
                ValorCampo = _userSessionService.Motorista.Matricula;
                await ExecuteConfirmValueCommand(Item.ElementoArvore);
            });
        }

        private async Task ProcessarMacroCorrompida()
        {
            // Navigation clears the back stack, so the user cannot return to the corrupt macro's
            // entry screen.
            await _navigationService.NavigateAndClearBackStackAsync<MacroConcluidaViewModel>(new MacroFinalizadaParameter
            {
                IsMacroCorrompida = true
            });
        }

        /// <summary>
        /// If the macro is still open, the new activity description is shown and base
        /// initialization runs again for the next element. Otherwise completion is left to the
        /// configuration service.
        /// </summary>
        private async Task ValidarMacroFinalizada(ElementoArvoreWrapper elemento)
        {
            if (_apontamentoService.IsMacroFinalizada().Result == false)
            {
                DescricaoAtividade = elemento.DescricaoAtividade;
                HasGerundio = !string.IsNullOrEmpty(elemento.DescricaoAtividade);
                await base.InitializeAsync();
            }
            else
            {
                await _configuracaoSharedService.MacroFinalizada();
            }
        }

        /// <summary>
        /// Single use: the scanned text goes into the input box for the user to confirm. The `Item`
        /// change notice refreshes the bindings that depend on it.
        /// </summary>
        private void ReceberCodeComplete()
        {
            MessagingCenter.Subscribe<ILerQrCodeComplete>(this, typeof(ILerQrCodeComplete).Name, (sender) =>
            {
                MessagingCenter.Unsubscribe<ILerQrCodeComplete>(this, typeof(ILerQrCodeComplete).Name);
                this.ValorCampo = sender.Value;
                RaisePropertyChanged(nameof(Item));
            });
        }

        /// <summary>
        /// Single use: the scanned text is read as a JSON weighing ticket and copied field by field
        /// into a new ticket on the service. It is then marked as read and the current element is
        /// confirmed.
        /// </summary>
        private void ReceberDescargaCodeComplete()
        {
            MessagingCenter.Subscribe<ILerQrCodeComplete>(this, typeof(ILerQrCodeComplete).Name, async (sender) =>
            {
                MessagingCenter.Unsubscribe<ILerQrCodeComplete>(this, typeof(ILerQrCodeComplete).Name);

                // The try also covers the confirm call, so a failure there also lands in the QR
                // error dialog.
                try
                {
                    var ticketPesagem = JsonConvert.DeserializeObject<TicketPesagem>(sender.Value);
                    _apontamentoService.TicketPesagem = new TicketPesagem
                    {
                        NumeroTicket = ticketPesagem.NumeroTicket,
                        DataHoraFim = ticketPesagem.DataHoraFim,
                        DataHoraInicio = ticketPesagem.DataHoraInicio,
                        PesoFim = ticketPesagem.PesoFim,
                        PesoInicio = ticketPesagem.PesoInicio,
                        PesoLiquido = ticketPesagem.PesoLiquido,
                        Aterro = ticketPesagem.Aterro,
                        Residuo = ticketPesagem.Residuo,
                    };

                    _isQrCodeRead = true;
                    await _userInteractionService.ShowToastAsync("Apontamentos de Aterro realizados com sucesso");
                    await ExecuteConfirmValueCommand(Item.ElementoArvore);
                }
                catch (Exception)
                {
                    // The dialog runs on the main thread. Retry reopens the reader and subscribes
                    // again; Cancel stores an all-zero ticket stamped with the current time and
                    // confirms anyway.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (await _dialogService.AlertAsync(Resource.ApontamentosDialogQRCodeTitle,
                                                            Resource.ApontamentosDialogQRCodeError,
                                                            SharedResource.DefaultRetry,
                                                            SharedResource.DefaultCancel))
                        {
                            ExecuteLerQrCodeDescargaCommand();
                        }
                        else
                        {
                            _apontamentoService.TicketPesagem = new TicketPesagem
                            {
                                NumeroTicket = 0,
                                DataHoraFim = DateTimeOffset.Now,
                                DataHoraInicio = DateTimeOffset.Now,
                                PesoFim = 0,
                                PesoInicio = 0,
                                PesoLiquido = 0,
                                Aterro = "0",
                                Residuo = "0",
                            };

                            _isQrCodeRead = true;
                            await _userInteractionService.ShowToastAsync("Apontamentos de Aterro realizados com sucesso");
                            await ExecuteConfirmValueCommand(Item.ElementoArvore);
                        }
                   });
                }
            });
        }

        /// <summary>
        /// Shared confirm path for list taps, free text, the driver-change reply and QR tickets.
        /// Example: with no valid values and "123" typed, the element's value becomes "123" and the
        /// box is cleared.
        /// </summary>
        private async Task ExecuteConfirmValueCommand(ElementoArvoreWrapper item)
        {
            if (!IsValorValido)
            {
                item.Valor = ValorCampo;
                ValorCampo = string.Empty;
            }

            // The checks run once per element; re-entries from the driver-change reply and the
            // ticket read find the latch already set.
            if (!_flagsValidadas)
            {
                await ValidarFlagsCampoApontado(item);
                if (_isFlagMotorista || _isFlagFinalizacao) { return; }
                if (_isFlagDescarga)
                {
                    // In the unload case the confirmed element replaces `Item`'s element, and the
                    // method stops without storing.
                    Item.ElementoArvore = item;
                    return;
                }    
            }

            // Function-list elements store an empty value with the marker set; all others store
            // the element's own value.
            if (_isListaFuncoes)
            {
                await _apontamentoService.StoreValorApontadoAsync(string.Empty, item.Posicao, true);
            }
            else
            {
                await _apontamentoService.StoreValorApontadoAsync(item.Valor, item.Posicao, false);
            }

            // Restores the default input length, then decides between the next element and macro
            // completion.
            MaxLengthCampo = DEFAULT_MAX_LENGHT;
            await ValidarMacroFinalizada(item);
        }

        private async Task ExecuteAbrirNavegadorCommand()
        {
            // Opens the external navigator app by its package id.
            await _thirdPartyAppService.OpenAppNavegador("com.jalvatix.mobile.navegador.coleta");
        }

        /// <summary>
        /// The reader is opened first and the result listener is registered afterwards; the scanned
        /// value ends up in the input box.
        /// </summary>
        private async Task ExecuteLerQrCodeCommand()
        {
            await _configuracaoSharedService.OpenQrcodeReader();
            ReceberCodeComplete();
        }

        /// <summary>
        /// Same as the QR command, but the result is handled as a weighing ticket.
        /// </summary>
        private async Task ExecuteLerQrCodeDescargaCommand()
        {
            await _configuracaoSharedService.OpenQrcodeReader();
            ReceberDescargaCodeComplete();
        }

        /// <summary>
        /// Only the collection start and end events produce a broadcast; any other event name is
        /// ignored.
        /// </summary>
        private void ReplyBroadcast(string evento)
        {
            switch (evento)
            {
                case "inicio_coleta":
                    _broadcastSenderService.SendInicioColetaBroadcast();
                    break;
                case "fim_coleta":
                    _broadcastSenderService.SendFimColetaBroadcast();
                    break;
            }
        }
    }
}
