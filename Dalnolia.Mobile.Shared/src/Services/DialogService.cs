using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Services
{
    /// <summary>
    ///     Alerts shown over the page on top (the last modal, else the main page).
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task AlertAsync(string title, string message, string cancel)
        {
            return Device.InvokeOnMainThreadAsync(() => CurrentPage.DisplayAlert(title, message, cancel));
        }

        public Task<bool> AlertAsync(string title, string message, string accept, string cancel)
        {
            return Device.InvokeOnMainThreadAsync(() => CurrentPage.DisplayAlert(title, message, accept, cancel));
        }

        private static Page CurrentPage =>
            Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
    }
}
