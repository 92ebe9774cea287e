/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled and loaded when constructed.
 */
namespace Dalnolia.Mobile.Configuracao
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AtualizacoesPage : ContentPage
    {
        public AtualizacoesPage()
        {
            // Builds the page's controls from its XAML.
            InitializeComponent();
        }
    }
}
