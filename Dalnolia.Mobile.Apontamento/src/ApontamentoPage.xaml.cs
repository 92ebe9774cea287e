/*
 * Code-behind that only loads this page's XAML layout.
 */
namespace Dalnolia.Mobile.Apontamento {
    public partial class ApontamentoPage {
        public ApontamentoPage() {
            InitializeComponent();
        }
    }
}
