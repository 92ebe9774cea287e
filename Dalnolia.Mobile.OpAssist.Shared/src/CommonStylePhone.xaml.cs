/*
 * Resource dictionary filled from its paired XAML markup, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonStylePhone : ResourceDictionary
    {
        public CommonStylePhone()
        { 
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
