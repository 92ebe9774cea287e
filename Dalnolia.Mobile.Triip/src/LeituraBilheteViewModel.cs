/*
 * Turns each scanned barcode into a boarding through IBilheteService and then lets the user read
 * another ticket or leave. A rejection and a choice to read the next ticket both re-arm the
 * scanner page by sending "habilitar_leitura". Only a successful boarding also broadcasts
 * "update_embarques".
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;
using ZXing;

namespace Dalnolia.Mobile.Triip
{
    public class LeituraBilheteViewModel : BaseViewModel, IUpdateEmbarques, IEmbarqueDesembarque
    {
        private readonly INavigationService _navigationService;
        private readonly IBilheteService _bilheteService;
        private readonly IDialogService _dialogService;
        public ICommand ScanResultCommand { get; }
        public string[] Bilhetes { get; private set; }
        public TipoBilhete TipoBilhete { get; private set; }
        public AnttTipoEntrada TipoEntrada { get; private set; }

        public LeituraBilheteViewModel(
            INavigationService navigationService, 
            IBilheteService bilheteService,
            IDialogService dialogService) : base(Resource.LeituraBilheteTitle)
        {
            _navigationService = navigationService;
            _bilheteService = bilheteService;
            _dialogService = dialogService;
            ScanResultCommand = new Command<Result>(async (data) => await ExecuteScanResultCommand(data));
        }

        private async Task ExecuteScanResultCommand(Result data)
        {
            // Runs the boarding call before any UI work, and its idBilhete decides success or
            // failure below.
            var result = _bilheteService.EmbarcarPassagemBarcode(data.Text);

            // Dialogs and navigation are posted to the main thread, so the command's task finishes
            // before they do.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A null or empty idBilhete counts as a rejection: the service's message is shown
                // and the scanner is re-armed without recording anything.
                if (string.IsNullOrEmpty(result.idBilhete))
                {
                    await _dialogService.AlertAsync(Resource.DefaultAlertTitle, result.mensagem, Resource.DefaultGoBack);
                    MessagingCenter.Send<IUpdateEmbarques>(this, "habilitar_leitura");

                    return;
                }

                Bilhetes = new string[] { result.idBilhete };
                TipoBilhete = TipoBilhete.Embarque;
                TipoEntrada = AnttTipoEntrada.LeitorCodigoBarras;
                var lerProximo = await _dialogService.AlertAsync(Resource.BilheteLidoSucesso, $"Nº Bilhete: {result.codigoBilhete}", Resource.LerProximo, Resource.Sair);

                if (lerProximo)
                    MessagingCenter.Send<IUpdateEmbarques>(this, "habilitar_leitura");
                else
                    await _navigationService.NavigateBackAsync();

                // Sent whether the user reads again or leaves, but never after a rejection, which
                // returns earlier.
                MessagingCenter.Send(this as IUpdateEmbarques, "update_embarques");
            });
        }
    }
}
