/*
 * Collects the server address, typed or read from a QR code, and saves it to the session. The
 * scanner modal reports back through MessagingCenter, and the handler fills the field and confirms
 * on the main thread. Confirming a non-empty address unsubscribes, stores it and clears the back
 * stack. It then goes to the initial configuration screen when opened as modal, and to the CNPJ
 * screen otherwise.
 */
#pragma warning disable CA1303

using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Navigation data for this screen: Modal chooses where confirmation leads, and passing it also
    /// prefills the field with the stored address.
    /// </summary>
    public class CheckIpPortaParameter
    {
        public readonly bool Modal;
        
        public CheckIpPortaParameter(bool modal)
        {
            Modal = modal;
        }
    }
    
    public class CheckIpPortaViewModel : ConfiguracaoBaseViewModel
    {
        public const string IpPortaConfirm = "message_ip_porta_Confirm";
        private bool isModal;
        
        private readonly IPermissionsService _permissionsService;

        private string _ipPorta = string.Empty;
        public string IpPorta
        {
            get => _ipPorta;
            set => SetProperty(ref _ipPorta, value);
        }

        public ICommand LerQrCodeCommand { get; }

        public CheckIpPortaViewModel(INavigationService navigationService, 
                                     IConnectivityService connectivityService,
                                     IDialogService dialogService, 
                                     ISessionService userSessionService,
                                     IPermissionsService permissionsService) : base(navigationService, connectivityService, dialogService, userSessionService)
        {
            _permissionsService = permissionsService;
            LerQrCodeCommand = new Command(async () => await ExecuteLerQrCodeCommand());

            // The subscription lasts until a non-empty address is confirmed, so scan results that
            // reach this instance before then go to LerQrCodeComplete.
            MessagingCenter.Subscribe<ILerQrCodeComplete>(this, nameof(ILerQrCodeComplete), LerQrCodeComplete);
        }
        
        public override async Task InitializeAsync()
        {
            // Checks again, after a pause, for as long as permissions are missing, awaiting each check.
            while (!await _permissionsService.AllPermissionsGranted())
            {
                // Waits one second between permission checks.
                await Task.Delay(1000);
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data leaves isModal false and the field empty, so confirmation
            // goes on to the CNPJ screen.
            if (navigationData is CheckIpPortaParameter vm)
            {
                isModal = vm.Modal;
                IpPorta = _userSessionService.IpPorta;
            }
            
        }

        protected override async Task ExecuteConfirmClickCommand()
        {
            // An empty address can't reach a server, so confirming it does nothing.
            if (string.IsNullOrWhiteSpace(IpPorta))
                return;

            // Unsubscribing before navigating stops later scan results from running confirmation
            // again on this instance.
            MessagingCenter.Unsubscribe<ILerQrCodeComplete>(this, nameof(ILerQrCodeComplete));

            _userSessionService.SetIpPorta(IpPorta);
            
            if (isModal)
            {
                await _navigationService.NavigateAndClearBackStackAsync<ConfigInicialViewModel>();
            }
            else
            {
                await _navigationService.NavigateAndClearBackStackAsync<CnpjEmpresaViewModel>();
            }
        }

        private async Task ExecuteLerQrCodeCommand()
        {
            await _navigationService.OpenModalAsync<LerQrCodeViewModel>();
        }

        private void LerQrCodeComplete(ILerQrCodeComplete sender)
        {
            IpPorta = sender.Value;
            // Confirmation navigates, so it is posted to the main thread instead of running inside
            // the messaging callback.
            Device.BeginInvokeOnMainThread(async () => await ExecuteConfirmClickCommand());
        }


    }
}
