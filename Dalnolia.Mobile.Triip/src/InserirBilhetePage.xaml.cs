/*
 * Keeps the page's confirm button disabled until the value has six or more characters and either a
 * list item is selected or the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Triip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InserirBilhetePage : ContentPage
    {
        public InserirBilhetePage()
        {
            InitializeComponent();

            // Starts disabled because the check below runs only on later events.
            confirmar.IsEnabled = false;
            
            // Typing or picking a line re-runs this check. A null Text or non-IList source keeps it disabled.
            void HabilitarConfirmar(object sender, System.EventArgs e)
            {
                var items = listView.ItemsSource as IList<InserirBilheteWrapper>;

                // For example, six characters with an empty list enable it, while a non-empty list
                // also needs a selected item.
                confirmar.IsEnabled = (valor.Text?.Length ?? 0) >= 6 &&
                                      ((items != null && !items.Any()) || listView.SelectedItem != null);
            }

            valor.TextChanged += HabilitarConfirmar;
            listView.ItemSelected += HabilitarConfirmar;
        }
    }
}
