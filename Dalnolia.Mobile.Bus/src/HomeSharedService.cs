/*
 * Serves the home screen's shared contract. It reads the last menu from local storage and opens
 * either the chat or the operation-assistant home through navigation.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Bus
{
    public class HomeSharedService : IHomeSharedService
    {
        readonly INavigationService _navigationService;
        readonly ILocalStorageService _localStorageService;

        public HomeSharedService(INavigationService navigationService,
                                 ILocalStorageService localStorageService)
        {
            _navigationService = navigationService;
            _localStorageService = localStorageService;
        }

        public MenuItemType? CurrentMenu
        {
            get
            {
                // The stored value is the menu's number as text. A missing or empty entry gives
                // null, and "3", for example, becomes 3 through Convert.ToInt16 and is then cast
                // to MenuItemType. Text that is not a 16-bit integer makes Convert.ToInt16 throw.
                var data = _localStorageService["global_last_viewmodel_type"];

                if (string.IsNullOrEmpty(data))
                    return null;
                
                return (MenuItemType)Convert.ToInt16(data);
            }
        }

        public async Task OpenChatAsync()
        {
            await _navigationService.NavigateToAsync<Chat.MainViewModel>(new ChatParameters(true));
        }

        public async Task OpenHomeOpAssistAsync()
        {
            // Clears the back stack so the assistant home becomes the root page.
            await _navigationService.NavigateAndClearBackStackAsync<HomeViewModel>();
        }
    }
}
