using System;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Loading overlay, toasts and the action sheet, shown by the platform.
    /// </summary>
    public interface IUserInteractionService
    {
        Task OpenLoadingAsync(string message);

        Task CloseLoadingAsync();

        Task ShowToastAsync(string message);

        /// <summary>
        /// Offers the items; the result holds whether one was chosen, its index and its text.
        /// </summary>
        Task<Tuple<bool, int, string>> AlertAsync(string title, string[] items);
    }
}
