/*
 * Grid-based view whose contents are built by the XAML-generated InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Configuracao
{
	public partial class ConfItemDownloadState : Grid
	{
		public ConfItemDownloadState()
		{
			InitializeComponent();
		}
	}
}
