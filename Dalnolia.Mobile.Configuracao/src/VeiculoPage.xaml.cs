/*
 * Code-behind that only loads this page's XAML layout.
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class VeiculoPage : ContentPage
    {
        public VeiculoPage()
        {
            InitializeComponent();
        }
    }
}
