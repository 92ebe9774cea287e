/*
 * Resource dictionary whose entries come from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonStyleTablet : ResourceDictionary
    {
        public CommonStyleTablet()
        {
            // Loads the XAML-defined resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
