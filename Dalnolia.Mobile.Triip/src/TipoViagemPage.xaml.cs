/*
 * Code-behind for a XAML page that passes true to its base constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TipoViagemPage : BaseContentPage
	{
		public TipoViagemPage() : base(true)
		{
			// Builds the controls declared in the page's XAML.
			InitializeComponent();
		}
	}
}
