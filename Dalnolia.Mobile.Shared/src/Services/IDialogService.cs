/*
 * The alert contract: one overload has a single dismiss button, and the other has accept and
 * cancel buttons and returns the user's choice.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Services
{
    public interface IDialogService
    {
        Task AlertAsync(string title, string message, string cancel);

        Task<bool> AlertAsync(string title, string message, string accept, string cancel);
    }
}
