/*
 * Lets the user enter an extra trip's line code and time, and enables the confirm button only
 * while the view model reports both fields valid. Text-change handlers are attached on appearing
 * and removed on disappearing, so they never pile up across repeated visits.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorarioExtraPage : BaseContentPage
    {
        HorarioExtraViewModel ViewModel => BindingContext as HorarioExtraViewModel;

        public HorarioExtraPage() : base(true)
        {
            InitializeComponent();

            this.ScrollOnFocus(scroll, horario, confirmar);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            codigo.TextChanged += OnTextChanged;
            horario.TextChanged += OnTextChanged;

            // Runs once up front so the button matches any values already bound before the user
            // types.
            ValidarConfirmarHabilitado();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            codigo.TextChanged -= OnTextChanged;
            horario.TextChanged -= OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e) => ValidarConfirmarHabilitado();

        /// <summary>
        /// Needs BindingContext to be a HorarioExtraViewModel, because the as-cast otherwise yields
        /// null here.
        /// </summary>
        private void ValidarConfirmarHabilitado() => confirmar.IsEnabled = ViewModel.CamposValidos();
    }
}
