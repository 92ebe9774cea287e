/*
 * Code-behind that runs the camera scanner only while the page is visible.
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class LerQrCodePage : ContentPage
    {
        public LerQrCodePage()
        {
            InitializeComponent();

            // One code per opening: analysis stops at the first code read.
            scanner.OnScanResult += result => scanner.IsAnalyzing = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Starts the camera each time the page appears.
            scanner.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            // Stops the camera before the base call, as the page leaves.
            scanner.IsScanning = false;
            base.OnDisappearing();
        }
    }
}
