/*
 * Code-behind that loads its XAML; base(true) adds the menu toolbar item and the home-icon marker.
 */
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorarioProgramadoPage : BaseContentPage
    {
        public HorarioProgramadoPage() : base(true)
        {
            InitializeComponent();
        }
    }
}
