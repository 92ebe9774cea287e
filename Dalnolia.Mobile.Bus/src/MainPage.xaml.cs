using Xamarin.Forms;

namespace Dalnolia.Mobile.Bus
{
    /// <summary>
    /// Waits for the vehicle's AVL to announce itself, or for the driver to choose manual setup.
    /// </summary>
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
