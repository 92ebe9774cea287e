/*
 * A XAML resource dictionary, compiled at build time, whose entries load when it is constructed.
 */
using Dalnolia.Mobile.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonStyleBase : ResourceDictionary
    {
        public CommonStyleBase()
        {
            // Loads entries from the paired XAML; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
