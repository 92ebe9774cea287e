/*
 * Code-behind whose constructor only loads this page's layout from its XAML.
 */
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Apontamento {
    public partial class MainPage {
        public MainPage () {
            InitializeComponent ();
        }
    }
}
