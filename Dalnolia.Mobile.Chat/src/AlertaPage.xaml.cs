/*
 * Compiled-XAML tab page that passes AlertaViewModel's type to its base, then loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Chat
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertaPage : TabbedItemPage
    {
        public AlertaPage() : base(typeof(AlertaViewModel))
        {
            // Runs after the base constructor has already received the view-model type.
            InitializeComponent();
        }
    }
}
