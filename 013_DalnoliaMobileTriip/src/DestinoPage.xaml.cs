using Xamarin.Forms;
using Dalnolia.Mobile.Triip.Core.UI.Components;
using Dalnolia.Mobile.Triip.Core.RealmModel;
using Xamarin.Forms.Internals;
using Dalnolia.Mobile.Triip.Features.Lote;
using Dalnolia.Mobile.Triip.Core.Network;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Triip.Core.Database;

namespace Dalnolia.Mobile.Triip
{
    public partial class DestinoPage : BaseContentPage
    {
        public DestinoPage() : base(true)
        {
            // Builds the XAML page, so lblDefaultLarge and AppBackgroundColor must already be
            // defined in reachable resources.
            InitializeComponent();
        }
   }
}
