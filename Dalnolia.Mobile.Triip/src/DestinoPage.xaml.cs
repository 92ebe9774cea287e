/*
 * Code-behind for a Xamarin.Forms page whose XAML-declared layout is loaded when it is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Triip
{
    public partial class DestinoPage : BaseContentPage
    {
        public DestinoPage() : base(true)
        {
            InitializeComponent();
        }
   }
}
