/*
 * Base page that resolves its view model from the IoC container by type and initializes it once,
 * when the page first appears.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.IoC;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
    public class TabbedItemPage : ContentPage
    {
        bool _hasInitialized;

        protected TabbedItemPage(Type viewModelType)
        {
            BindingContext = IoCContainer.Instance.Resolve(viewModelType);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_hasInitialized) return;

            await Task.Delay(250);

            _hasInitialized = true;

            // A context that is not a BaseViewModel is never initialized, but the flag is still
            // set.
            if (BindingContext is BaseViewModel viewModel)
                await viewModel.InitializeAsync();
        }
    }
}
