/*
 * Xamarin.Forms content page whose constructor only builds the layout from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListaBilhetesPage : ContentPage
	{
	    public ListaBilhetesPage()
		{
			InitializeComponent ();
		}
 
	}
}
