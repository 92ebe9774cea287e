/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmarBilhetePage : ContentPage
    {
        public ConfirmarBilhetePage()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
