/*
 * Builds the company CNPJ page and scrolls the entry and confirm button into view on focus.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class CnpjEmpresaPage
    {
        public CnpjEmpresaPage()
        {
            InitializeComponent();

            this.ScrollOnFocus(scroll, cnpj, confirmar);
        }
    }
}
