/*
 * Builds the page from its XAML and, each time it appears while the LinhaViewModel's
 * ViagemIniciada is true, limits ListLinhas to one selected item.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    public partial class LinhaPage : BaseContentPage
    {
        public LinhaPage () : base (true)
        {
            InitializeComponent ();
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();

            // Checked on every appearance, not only in the constructor, so the limit reflects the
            // view model's state at that moment.
            if ( ( BindingContext as LinhaViewModel ).ViagemIniciada )
            {
                this.ListLinhas.MaxSelectCount = 1;
            }
        }
    }
}
