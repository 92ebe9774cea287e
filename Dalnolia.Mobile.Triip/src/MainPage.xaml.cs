/*
 * Code-behind for a XAML page compiled at build time; the constructor only loads the markup.
 */
using Dalnolia.Mobile.OpAssist.Shared;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage {
        public MainPage() {
            InitializeComponent();
        }
    }
}
