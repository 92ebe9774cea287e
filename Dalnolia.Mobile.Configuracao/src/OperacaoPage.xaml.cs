/*
 * Code-behind that only loads this page's XAML layout.
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class OperacaoPage : ContentPage
    {
        public OperacaoPage()
        {
            InitializeComponent();
        }
    }
}
