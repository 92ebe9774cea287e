using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    /// <summary>
    /// The trip summary screen: it keeps the summary current while it is on screen.
    /// </summary>
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((MainViewModel)BindingContext).UpdateBackground();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((MainViewModel)BindingContext).CancelUpdate();
        }
    }
}
