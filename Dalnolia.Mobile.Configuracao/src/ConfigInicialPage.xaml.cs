/*
 * Builds the initial configuration page and, only on tablets, adds top padding, wider spacing and
 * side margins on the confirm button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class ConfigInicialPage
    {
        public ConfigInicialPage()
        {
            InitializeComponent();

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                root.Padding = new Thickness(0, 32, 0, 0);
                root.Spacing = 28;
                btnConfirmar.Margin = new Thickness(64, 0);
            }
        }
    }
}
