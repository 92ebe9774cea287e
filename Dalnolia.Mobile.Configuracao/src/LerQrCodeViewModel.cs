using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;
using ZXing;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Camera reader opened as a modal: the text read is sent as the "ILerQrCodeComplete" message, whose
    /// sender's Value carries it, and the modal closes.
    /// </summary>
    public class LerQrCodeViewModel : BaseViewModel, ILerQrCodeComplete
    {
        private readonly INavigationService _navigationService;

        public string Value { get; private set; }

        public ICommand ScanResultCommand { get; }

        public LerQrCodeViewModel(INavigationService navigationService) : base(ConfiguracaoResource.LerQrCode)
        {
            _navigationService = navigationService;

            // The scanner reports from its analysis thread.
            ScanResultCommand = new Command<Result>(result =>
                Device.BeginInvokeOnMainThread(async () => await ExecuteScanResultCommand(result)));
        }

        private async Task ExecuteScanResultCommand(Result result)
        {
            Value = result.Text;
            await _navigationService.CloseModalAsync();
            MessagingCenter.Send<ILerQrCodeComplete>(this, nameof(ILerQrCodeComplete));
        }
    }
}
