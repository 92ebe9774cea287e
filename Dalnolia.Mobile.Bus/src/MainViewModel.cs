/*
 * Drives the bus app's start screen, which waits for permissions and then chooses an app mode. A
 * USB receiver message, handled only once, triggers a check of the AVL link. When the link is up,
 * the check stores Full mode, the AVL address, the serial and a vehicle built from AVL data in the
 * user session, then opens the configuration screen. The manual-configuration command instead
 * stores StandAlone mode, starts the location manager with a five-second TimeSpan and opens the
 * same screen.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Bus
{
    public class MainViewModel : BaseViewModel
    {
        readonly IPermissionsService _permissionsService;
        readonly IAvlInfoService _avlInfoService;
        readonly INavigationService _navigationService;
        readonly IOpAssistUserSessionService _userSessionService;
        readonly ILocationService _locationService;

        public ICommand ConfManualCommand { get; }

        string _descricaoAtividade;
        public string DescricaoAtividade
        {
            get { return _descricaoAtividade; }
            private set { SetProperty(ref _descricaoAtividade, value); }
        }

        public MainViewModel(INavigationService navigationService,
                        IPermissionsService permissionsService,
                        IAvlInfoService vehicleInfoService,
                        IOpAssistUserSessionService userSessionService,
                        ILocationService locationService) : base(Resource.AssistenteOperacaoTitle)
        {
            _permissionsService = permissionsService;
            _avlInfoService = vehicleInfoService;
            _navigationService = navigationService;
            _userSessionService = userSessionService;
            _locationService = locationService;

            // The handler unsubscribes itself first, so later usb_receiver messages are ignored
            // and the check runs at most once per view model. The check is then queued on the main
            // thread, where it may navigate.
            MessagingCenter.Subscribe<IUsbReceiver, string>(this, "usb_receiver", (sender, arg) =>
            {
                MessagingCenter.Unsubscribe<IUsbReceiver, string>(this, "usb_receiver");

                Device.BeginInvokeOnMainThread(async () =>
                            await CheckAvlConnection());
            });

            ConfManualCommand = new Command(async () =>
            {
                 _userSessionService.SetAppType("StandAlone");
                _locationService.InitLocationManager(System.TimeSpan.FromSeconds(5));

                // Uses the constructor's navigationService parameter rather than the field, and
                // both hold the same instance.
                await navigationService.NavigateAndClearBackStackAsync<Configuracao.MainViewModel>();
            });
        }

        public override async Task InitializeAsync()
        {
            // Polls once a second and returns only after every permission is granted, so
            // initialization never completes while any permission stays denied.
            while (!await _permissionsService.AllPermissionsGranted())
                await Task.Delay(1000);
        }

        async Task CheckAvlConnection()
        {
            // When the AVL is not connected, nothing is stored and no navigation takes place.
            if (_avlInfoService.IsConnected)
            {
                _userSessionService.SetAppType("Full");
                _userSessionService.SetIpPorta(_avlInfoService.IpPorta);
                _userSessionService.SetSerialAVL(_avlInfoService.SerialAVL);
                // Each successful check gives the vehicle a new random GUID as Codigo and copies
                // its other fields from the AVL info.
                _userSessionService.SetVeiculo(new VeiculoWrapper {
                    Codigo = System.Guid.NewGuid().ToString(),
                    Identificador = _avlInfoService.IdentificadorFrota,
                    SerialAvl = _avlInfoService.SerialAVL,
                    Placa = _avlInfoService.Placa
                });
                await _navigationService.NavigateAndClearBackStackAsync<Configuracao.MainViewModel>();
            }
        }
    }
}
