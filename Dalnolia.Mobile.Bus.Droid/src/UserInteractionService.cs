/*
 * Shows dialogs and toasts over the activity MainApplication tracks, running each call on the UI
 * thread. The returned tasks finish once that UI work has run, except AlertAsync, which waits for
 * the user's choice.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// Loading dialog, toasts and the choice list, shown over the current activity.
    /// </summary>
    public class UserInteractionService : IUserInteractionService
    {
        /// <summary>
        /// The one loading dialog held for CloseLoadingAsync to dismiss; null while none is shown.
        /// </summary>
        private ProgressDialog _loading;

        /// <summary>
        /// Null when the current context is not an Activity.
        /// </summary>
        private Activity Activity => MainApplication.CurrentContext as Activity;

        public Task OpenLoadingAsync(string message)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                _loading = ProgressDialog.Show(Activity, "", message, true);
            });
        }

        public Task CloseLoadingAsync()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                // Does nothing with no dialog open, and clearing the field makes a repeated close
                // a no-op.
                _loading?.Dismiss();
                _loading = null;
            });
        }

        public Task ShowToastAsync(string message)
        {
            return Device.InvokeOnMainThreadAsync(() => Toast.MakeText(Activity, message, ToastLength.Long).Show());
        }

        /// <summary>
        /// Choosing an item gives (true, its index, its text); "Cancelar" gives (false, -1, null).
        /// </summary>
        public Task<Tuple<bool, int, string>> AlertAsync(string title, string[] items)
        {
            // Completed from the dialog's click handlers, so the task waits for a tap; items
            // {"A","B"} and a tap on "B" give (true, 1, "B").
            var resultado = new TaskCompletionSource<Tuple<bool, int, string>>();
            // Not cancelable, so back or a tap outside cannot close it without an answer.
            Device.BeginInvokeOnMainThread(() =>
                new AlertDialog.Builder(Activity)
                    .SetTitle(title)
                    .SetItems(items, (sender, e) => resultado.TrySetResult(Tuple.Create(true, e.Which, items[e.Which])))
                    .SetNegativeButton("Cancelar", (sender, e) => resultado.TrySetResult(Tuple.Create(false, -1, (string)null)))
                    .SetCancelable(false)
                    .Show());
            return resultado.Task;
        }
    }
}
