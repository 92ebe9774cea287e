/*
 * Builds the server address page, scrolls the entry and confirm button into view on focus, and
 * overrides hardware back button handling.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class CheckIpPortaPage
    {
        public CheckIpPortaPage()
        {
            InitializeComponent();
            this.ScrollOnFocus(scroll, valor, confirmar);
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
