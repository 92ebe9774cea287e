/*
 * Builds the AVL calibration page and scrolls each reading entry, with its action button, into
 * view on focus.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Configuracao
{
    public partial class CalibragemAvlPage
    {
        public CalibragemAvlPage()
        {
            InitializeComponent();

            this.ScrollOnFocus(scroll, hodometro, confirmar);
            this.ScrollOnFocus(scroll, horimetro, validar);
        }
    }
}
