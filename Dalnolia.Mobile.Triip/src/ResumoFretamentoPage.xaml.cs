/*
 * Shows the toolbar menu icon only while the view model's TipoResumo is Comecar, and clears the
 * toolbar otherwise. The check runs once when the binding context is first set, then again on each
 * TipoResumo change while the page is visible.
 */
using System.ComponentModel;
using Dalnolia.Mobile.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumoFretamentoPage : BaseContentPage
    {
        /// <summary>
        /// Is null when BindingContext is not a ResumoFretamentoViewModel; the handlers below
        /// require that type.
        /// </summary>
        ResumoFretamentoViewModel ViewModel => BindingContext as ResumoFretamentoViewModel;
        public ResumoFretamentoPage() : base(false)
        {
            InitializeComponent();
            PropertyChanged += ResumoPage_PropertyChanged;
        }

        void ResumoPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BindingContext")
            {
                // Unsubscribes so only the first BindingContext assignment triggers this check.
                PropertyChanged -= ResumoPage_PropertyChanged;
                ValidarTipoViagem();
            }
        }

        protected override void OnAppearing()
        {
            // Paired with the removal in OnDisappearing, so repeated appearances don't stack
            // duplicate handlers.
            ViewModel.PropertyChanged += OnPropertyChanged;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel.PropertyChanged -= OnPropertyChanged;
            PropertyChanged -= ResumoPage_PropertyChanged;
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TipoResumo")
            {
                ValidarTipoViagem();
            }
        }

        void ValidarTipoViagem()
        {
            if (ViewModel.TipoResumo == TipoResumo.Comecar)
            {
                AddMenuIcon();
            }
            else
            {
                // Removes every toolbar item, not only the menu icon.
                ToolbarItems.Clear();
            }
        }
    }
}
