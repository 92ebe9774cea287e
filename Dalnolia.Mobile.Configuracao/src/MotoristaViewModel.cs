/*
 * Drives the driver-identification screen: the user types or scans a matrícula, validation looks
 * the driver up in the local Realm store, and confirming saves the CPF and puts the driver into
 * the session. What follows depends on _fechar, which is set from navigation data: either a server
 * session is created and the modal closes, or the flow moves on to the operation or vehicle
 * screen. Constructor MessagingCenter subscriptions feed QR-code results and USB events in, and
 * confirming removes them before leaving. A refresh command reloads drivers from the server.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public class MotoristaViewModel : ConfiguracaoBaseViewModel, IChangeMotorista
    {
        private readonly IMotoristaService _motoristaService;
        private readonly IUserServerSessionService _userServerSessionService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IAvlInfoService _avlInfoService;
        private readonly IOpAssistUserSessionService _opAssistUserSessionService;
        private readonly IConfiguracaoService _configuracaoService;
        private readonly IOpAssistTypeService _opAssistTypeService;
        /// <summary>
        /// When true, confirming creates a server session and closes the modal instead of moving on
        /// to the next setup screen; it is set only in InitializeAsync(object).
        /// </summary>
        private bool _fechar;
        private MotoristaWrapper _motorista;

        public ICommand CorrigirClickCommand { get; }
        public ICommand ValidarClickCommand { get; }
        public ICommand AtualizarCommand { get; }
        public ICommand LerQrCodeCommand { get; }

        private string _matricula = string.Empty;
        public string Matricula
        {
            get { return this._matricula; }
            set { this.SetProperty(ref this._matricula, value); }
        }

        private string _cpf = string.Empty;
        public string Cpf
        {
            get { return this._cpf; }
            set { this.SetProperty(ref this._cpf, value); }
        }

        public bool MostrarCpf
        {
            get
            {
                // The CPF field applies only in Local mode, and ExecuteConfirmClickCommand checks
                // the CPF length only when this is true.
                return _opAssistTypeService.OpAssistType == OpAssistType.Local;
            }
        }

        public MotoristaWrapper Motorista
        {
            get { return _motorista; }
            set
            {
                SetProperty(ref _motorista, value);
                // ValidarMotorista is derived from Motorista, so its change must be announced here
                // or bindings to it would go stale.
                RaisePropertyChanged(nameof(ValidarMotorista));
            }
        }

        public bool DataLoaded { get; set; }

        public bool ValidarMotorista
        {
            get { return this.Motorista != null; }
        }

        public DateTimeOffset? DataAtualizacao { get; set; }

        public MotoristaViewModel(
            INavigationService navigationService,
            IConnectivityService connectivityService,
            IDialogService dialogService,
            ISessionService userSessionService,
            IMotoristaService motoristaService,
            IUserServerSessionService userServerSessionService,
            IUserInteractionService userInteractionService,
            IAvlInfoService avlInfoService,
            IOpAssistUserSessionService opAssistUserSessionService,
            IConfiguracaoService configuracaoService,
            IOpAssistTypeService opAssistTypeService) : base(navigationService, connectivityService, dialogService, userSessionService)
        {
            _motoristaService = motoristaService;
            _userServerSessionService = userServerSessionService;
            _userInteractionService = userInteractionService;
            _avlInfoService = avlInfoService;
            _opAssistUserSessionService = opAssistUserSessionService;
            _userInteractionService = userInteractionService;
            _configuracaoService = configuracaoService;
            _opAssistTypeService = opAssistTypeService;

            DataLoaded = false;
            CorrigirClickCommand = new Command(async () => await ExecuteCorrigirClickCommand());
            ValidarClickCommand = new Command(async () => await ExecuteValidarClickCommand());
            AtualizarCommand = new Command(async () => await ExecuteAtualizarCommand());
            LerQrCodeCommand = new Command(async () => await ExecuteLerQrCodeCommand());

            // Handles only the first USB message: the handler unsubscribes itself before anything
            // else, then updates the vehicle on the main thread.
            MessagingCenter.Subscribe<IUsbReceiver, string>(this, "usb_receiver", (sender, arg) =>
            {
                MessagingCenter.Unsubscribe<IUsbReceiver, string>(this, "usb_receiver");

                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateCurrentVehicle();
                });
            });

            MessagingCenter.Subscribe<ILerQrCodeComplete>(this, "ILerQrCodeComplete", sender =>
            {
                LerQrCodeComplete(sender);
            });

            AtualizarData();
        }

        /// <summary>
        /// Removes both constructor subscriptions so this instance stops reacting to QR-code and
        /// USB messages once confirming leaves the screen.
        /// </summary>
        private void UnsubscribeMessagingCenter()
        {
            MessagingCenter.Unsubscribe<ILerQrCodeComplete>(this, "ILerQrCodeComplete");
            MessagingCenter.Unsubscribe<IUsbReceiver, string>(this, "usb_receiver");
        }

        private async Task ExecuteLerQrCodeCommand()
        {
            await _navigationService.OpenModalAsync<LerQrCodeViewModel>();
        }

        /// <summary>
        /// A scan replaces typing: the read value becomes the matrícula, then validation runs on
        /// the main thread.
        /// </summary>
        private void LerQrCodeComplete(ILerQrCodeComplete sender)
        {
            Matricula = sender.Value;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await ExecuteValidarClickCommand();

                // Confirm is chained automatically only when a driver was found and already has a
                // stored CPF; otherwise the user must finish the form.
                if (Motorista != null && !string.IsNullOrEmpty(Motorista.Cpf))
                {
                    await ExecuteConfirmClickCommand();
                }
            });
        }

        /// <summary>
        /// Two parameter types are recognized; any other navigation data leaves _fechar unchanged
        /// and only runs the base initialization.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            if (navigationData is MotoristaParameter parameter)
            {
                _fechar = parameter.Fechar;
            }

            // Coming from an apontamento, the matrícula is already known. It is filled in and
            // validated before initialization finishes, and confirming will always take the
            // closing path.
            if (navigationData is MotoristaApontamentoParameter parameterAponamento)
            {
                _fechar = true;
                this.Matricula = parameterAponamento.Matricula;
                await this.ExecuteValidarClickCommand();
            }

            await InitializeAsync();
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // DataLoaded is a plain auto-property, so its change is raised explicitly after base
            // initialization finishes.
            DataLoaded = true;
            RaisePropertyChanged(nameof(DataLoaded));
        }

        protected override async Task ExecuteConfirmClickCommand()
        {
            // Strips dots, slashes and hyphens, so a masked value such as 123.456.789-09 becomes
            // 12345678909 (11 digits); a null Cpf is treated as empty.
            string cpf = Regex.Replace(Cpf ?? string.Empty, @"[\.\/\-]", String.Empty);
            
            // Only in Local mode is an incomplete CPF rejected; in other modes the stripped value
            // is saved whatever its length.
            if (MostrarCpf)
            {
                if (cpf.Length != 11)
                {
                    await ShowAlert(ConfiguracaoResource.CPFIncompletoInvalido);
                    return;
                }
            }

            this.Motorista.Cpf = cpf;
            _motoristaService.Update(this.Motorista);

            // Closing path: the driver is set in the session, a server user session is created
            // behind a loading indicator, and the modal is closed. Only then is
            // update_motorista_message sent, so listeners see the new driver.
            if (_fechar)
            {
                UnsubscribeMessagingCenter();

                _userSessionService.SetMotorista(this.Motorista, false);

                await _userInteractionService.OpenLoadingAsync("Criando sessão");

                await _userServerSessionService.CreateUserSession();

                await _userInteractionService.CloseLoadingAsync();

                await this._navigationService.CloseModalAsync();
                MessagingCenter.Send<IChangeMotorista>(this, "update_motorista_message");
            }
            else
            {
                // Continuing path: the flow goes to OperacaoViewModel when the AVL is connected,
                // otherwise to VeiculoViewModel.
                _userSessionService.SetMotorista(this.Motorista, true);
                this.UnsubscribeMessagingCenter();

                if (_opAssistUserSessionService.AvlConectado)
                {
                    await this._navigationService.NavigateToAsync<OperacaoViewModel>();
                }
                else
                {
                    await this._navigationService.NavigateToAsync<VeiculoViewModel>();
                }
            }
        }

        protected async Task ExecuteCorrigirClickCommand()
        {
            this.Motorista = null;
            
            Matricula = string.Empty;
            Cpf = string.Empty;
        }
        
        /// <summary>
        /// Looks the typed matrícula up locally. On a miss, Motorista is cleared, which makes
        /// ValidarMotorista false, and a not-found alert is shown.
        /// </summary>
        private async Task ExecuteValidarClickCommand()
        {
            var motorista = _motoristaService.Get(Matricula);

            if (motorista == null)
            {
                this.Motorista = null;
                await ShowAlert(ConfiguracaoResource.MatriculaNotFound);
            }
            else
            {
                this.Motorista = motorista;
                Cpf = Motorista.Cpf ?? string.Empty;
            }
        }

        /// <summary>
        /// With a connected AVL, the session switches to Full and takes its IpPorta, SerialAVL and
        /// a vehicle built from its fleet data; otherwise the session is set to StandAlone.
        /// </summary>
        private void UpdateCurrentVehicle()
        {
            if (_avlInfoService.IsConnected)
            {
                this._opAssistUserSessionService.SetAppType("Full");
                this._opAssistUserSessionService.SetIpPorta(this._avlInfoService.IpPorta);
                this._opAssistUserSessionService.SetSerialAVL(this._avlInfoService.SerialAVL);
                // The vehicle gets a fresh GUID as Codigo on every call, so repeated updates never
                // reuse a code.
                this._opAssistUserSessionService.SetVeiculo(new VeiculoWrapper
                {
                    Codigo = Guid.NewGuid().ToString(),
                    Identificador = this._avlInfoService.IdentificadorFrota,
                    SerialAvl = this._avlInfoService.SerialAVL,
                    Placa = this._avlInfoService.Placa,
                });
            }
            else
            {
                this._opAssistUserSessionService.SetAppType("StandAlone");
            }
        }

        private async Task ExecuteAtualizarCommand()
        {
            // Without connectivity nothing is loaded, and the date shown stays as it was.
            if (!_connectivityService.IsConnected)
            {
                await ShowAlert(ConfiguracaoResource.InternetConnectionError);
                return;
            }

            try
            {
                await _userInteractionService.OpenLoadingAsync("Atualizando...");

                await _configuracaoService.LoadMotoristasFromServer();
                // Vinculações are downloaded only in Server mode, while drivers are loaded in
                // every mode.
                if(_opAssistTypeService.OpAssistType == OpAssistType.Server)
                {
                    await _configuracaoService.LoadVinculacoesFromServer();
                }
            }
            catch (Exception ex)
            {
                // A failure shows its message and returns early, so AtualizarData is skipped; the
                // finally block still closes the loading indicator.
                await ShowAlert(ex.Message);
                return;
            }
            finally
            {
                await _userInteractionService.CloseLoadingAsync();
            }

            AtualizarData();
        }

        /// <summary>
        /// Reads the date from the session service and raises the change by hand, since
        /// DataAtualizacao is an auto-property.
        /// </summary>
        private void AtualizarData()
        {
            DataAtualizacao = _userSessionService.DataAtualizacaoMotorista;
            RaisePropertyChanged(nameof(DataAtualizacao));
        }
    }
}
