using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Configuracao
{
    [XamlFilePath("Features/CnpjEmpresa/CnpjEmpresaPage.xaml")]
    public partial class CnpjEmpresaPage
    {
        public CnpjEmpresaPage()
        {
            InitializeComponent();

            // Focusing the tax number field scrolls the confirm button into view.
            this.ScrollOnFocus(scroll, cnpj, confirmar);
        }
    }
}
