/*
 * Builds the menu, navigates to a chosen item or to the last view model, and handles the session's
 * end.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus
{
    public interface IHomeService
    {
        IEnumerable<MenuItemWrapper> GetMenu();

        Task NavigateToAsync(MenuItemType menuItem);

        Task NavigateToLastViewModel();

        void SessionEnded();
    }
}
