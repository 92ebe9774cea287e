/*
 * Code-behind for a XAML page that takes over the hardware back button.
 */
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Configuracao;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Bus;

namespace Dalnolia.Mobile.Bus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BloqueioPage : ContentPage, IUsbReceiver
    {
        public BloqueioPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {

            // Returning true marks the press as handled, so this result is the inverse of the base
            // handling.
            return !base.OnBackButtonPressed();
        }

     
    }
}
