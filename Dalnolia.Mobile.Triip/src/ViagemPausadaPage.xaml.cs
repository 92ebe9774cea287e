/*
 * Code-behind for a XAML page that only builds its markup-defined controls.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    public partial class ViagemPausadaPage : BaseContentPage
    {
        /// <summary>
        /// Passes false to the BaseContentPage constructor before the XAML is loaded.
        /// </summary>
        public ViagemPausadaPage() : base(false)
        {
            InitializeComponent();
        }
    }


}
