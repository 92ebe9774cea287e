/*
 * Main content page whose layout comes from its paired XAML markup.
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
	public partial class MainPage : global::Xamarin.Forms.ContentPage
	{

		public MainPage()
		{
			// Must run before any element named in the XAML is used.
			InitializeComponent();
		}
	}
}
