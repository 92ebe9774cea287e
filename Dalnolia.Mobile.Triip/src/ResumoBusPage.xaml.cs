/*
 * A XAML page whose constructor passes true to its base and loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    public partial class ResumoBusPage : BaseContentPage
    {
        public ResumoBusPage():base(true)
        {
            InitializeComponent();
        }
    }
}
