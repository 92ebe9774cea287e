/*
 * Code-behind that only loads its XAML, as a plain ContentPage without the set-up menu.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InicioViagemPage : ContentPage
    {
        public InicioViagemPage()
        {
            InitializeComponent();
        }
    }
}
