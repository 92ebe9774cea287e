/*
 * Code-behind for the authorisation-code page. The confirm button stays disabled until the code
 * entry holds text that is not just whitespace, and this is checked again on every text change
 * while the page is visible.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodigoAutorizacaoPage : BaseContentPage
    {
        public CodigoAutorizacaoPage() : base(true)
        {
            InitializeComponent();

            this.ScrollOnFocus(scroll, codigo, confirmar);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The handler is attached on appearing and detached on disappearing, so a page left on
            // the back stack stops reacting. The immediate check sets the button for any text
            // already there.
            codigo.TextChanged += OnTextChanged;
            ValidarConfirmarHabilitado();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            codigo.TextChanged -= OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e) => ValidarConfirmarHabilitado();

        /// <summary>
        /// The authorization code is required: confirm is enabled only once one is typed.
        /// </summary>
        private void ValidarConfirmarHabilitado() => confirmar.IsEnabled = !string.IsNullOrWhiteSpace(codigo.Text);
    }
}
