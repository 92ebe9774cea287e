/*
 * Code-behind whose constructor builds this page from its companion XAML markup.
 */
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Apontamento {
    public partial class MacroConcluidaPage {
        public MacroConcluidaPage() {
            InitializeComponent();
        }
    }
}
