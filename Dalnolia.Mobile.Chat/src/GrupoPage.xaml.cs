/*
 * Tabbed page that passes GrupoViewModel's type to its base, then loads XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Chat
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GrupoPage : TabbedItemPage
	{
		public GrupoPage() : base(typeof(GrupoViewModel))
		{
			InitializeComponent();
		}
	}
}
