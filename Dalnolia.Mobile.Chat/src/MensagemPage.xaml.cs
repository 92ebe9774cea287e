/*
 * Shows a message list and, on first appearance, hooks the view model's items-loaded callback so
 * each load jumps the list to its last item on the main thread.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Chat
{
    public partial class MensagemPage : TabbedItemPage
    {
        public MensagemPage() : base(typeof(MensagemViewModel))
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The null check attaches the callback once, even though OnAppearing runs on every
            // return to the page, and leaves any callback already set untouched.
            if (BindingContext is MensagemViewModel viewModel && viewModel.OnItemsLoaded == null)
            {
                viewModel.OnItemsLoaded = () =>
                {
                    // The load callback may fire off the UI thread, so scrolling is posted to the
                    // main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        mensagens.ScrollTo(viewModel.Items.LastOrDefault(), ScrollToPosition.End, false);
                    });
                };
            }
        }
    }
}
