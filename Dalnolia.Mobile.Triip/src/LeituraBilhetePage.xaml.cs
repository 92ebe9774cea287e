/*
 * Hosts a ZXing scanner view that reads one barcode at a time. Each result switches analysis and
 * the torch off. They come back on two seconds after the page appears, and again whenever a
 * "habilitar_leitura" message from an IUpdateEmbarques sender arrives, which is how the view model
 * asks for the next read. Leaving the page drops that subscription and stops the camera.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeituraBilhetePage : ContentPage
    {
        public LeituraBilhetePage()
        {
            InitializeComponent();

            var opts = new MobileBarcodeScanningOptions();
            opts.PossibleFormats = new System.Collections.Generic.List<ZXing.BarcodeFormat>
            {
                ZXing.BarcodeFormat.AZTEC,
                ZXing.BarcodeFormat.CODABAR,
                ZXing.BarcodeFormat.CODE_128,
                ZXing.BarcodeFormat.CODE_39,
                ZXing.BarcodeFormat.CODE_93,
                ZXing.BarcodeFormat.DATA_MATRIX,
                ZXing.BarcodeFormat.EAN_13,
                ZXing.BarcodeFormat.EAN_8,
                ZXing.BarcodeFormat.IMB,
                ZXing.BarcodeFormat.ITF,
                ZXing.BarcodeFormat.MAXICODE,
                ZXing.BarcodeFormat.MSI,
                ZXing.BarcodeFormat.PDF_417,
                ZXing.BarcodeFormat.PLESSEY,
                ZXing.BarcodeFormat.QR_CODE,
                ZXing.BarcodeFormat.RSS_14,
                ZXing.BarcodeFormat.RSS_EXPANDED,
                ZXing.BarcodeFormat.UPC_A,
                ZXing.BarcodeFormat.UPC_E,
                ZXing.BarcodeFormat.All_1D,
                ZXing.BarcodeFormat.UPC_EAN_EXTENSION
            };

            // Pausing analysis right after a result stops further results from arriving until
            // reading is enabled again by the message subscription below.
            this.zxing.OnScanResult += (result) =>
            {
                this.zxing.IsAnalyzing = false;
                this.zxing.IsTorchOn = false;
            };

            this.zxing.Options = opts;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.zxing.IsScanning = true;

            // One-shot delay: returning false stops the timer after its first run, and the
            // IsScanning check skips the torch if the page has already disappeared.
            Device.StartTimer(System.TimeSpan.FromSeconds(2), () =>
            {
                if (this.zxing.IsScanning)
                {
                    this.zxing.IsTorchOn = true;
                    this.zxing.IsAnalyzing = true;
                }
                return false;
            });

            MessagingCenter.Subscribe<IUpdateEmbarques>(this, "habilitar_leitura", (sender) => {
                this.zxing.IsTorchOn = true;
                this.zxing.IsAnalyzing = true;
            });
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing first keeps a late message from turning the torch back on for a page
            // that is no longer shown.
            MessagingCenter.Unsubscribe<IUpdateEmbarques>(this, "habilitar_leitura");
            this.zxing.IsAnalyzing = false;
            this.zxing.IsTorchOn = false;
            this.zxing.IsScanning = false;

            base.OnDisappearing();
        }
    }
}
