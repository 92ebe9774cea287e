/*
 * Builds the home menu from configured mnemonic codes and navigates to the view model for a chosen
 * menu item, remembering that choice in local storage under LastViewModelType. GetMenu turns each
 * code into a MenuItemWrapper. NavigateToAsync(MenuItemType) goes through GetViewModelType, which
 * records the item before resolving its type, and then navigates while clearing the back stack.
 * NavigateToLastViewModel reads the recorded value back to restore the last screen, and
 * SessionEnded writes null over it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Resumo.Bus;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Triip;

namespace Dalnolia.Mobile.Bus
{
    public class HomeService : IHomeService
    {
        /// <summary>
        /// Key for the decimal text of the last chosen MenuItemType's integer value: written by
        /// GetViewModelType, read by NavigateToLastViewModel and set to null by SessionEnded.
        /// </summary>
        public const string LastViewModelType = "global_last_viewmodel_type";

        private readonly IConfiguracaoAppService _configuracaoAppService;
        private readonly INavigationService _navigationService;
        private readonly ILocalStorageService _localStorageService;
        private readonly IOpAssistUserSessionService _userSessionService;
        private readonly ILocationService _locationService;

        public HomeService(IConfiguracaoAppService configuracaoAppService, INavigationService navigationService,
            ILocalStorageService localStorageService, IOpAssistUserSessionService userSessionService,
            ILocationService locationService)
        {
            _configuracaoAppService = configuracaoAppService;
            _navigationService = navigationService;
            _localStorageService = localStorageService;
            _localStorageService = localStorageService;
            _locationService = locationService;
            _userSessionService = userSessionService;
        }

        public IEnumerable<MenuItemWrapper> GetMenu()
        {
            // Items keep the order of the mnemonics, unknown codes are skipped and repeated codes
            // give repeated items; for example ["CHT", "XYZ", "MTR"] yields [Chat, Taxi].
            var mnemonicos = _configuracaoAppService.GetMnemonicos();
            var wrapperCollection = new List<MenuItemWrapper>();
            foreach (var mnemonico in mnemonicos)
            {
                switch (mnemonico)
                {
                    case "MTR":
                        wrapperCollection.Add(new MenuItemWrapper { Type = MenuItemType.Taxi });
                        break;
                    case "MTF":
                        wrapperCollection.Add(new MenuItemWrapper { Type = MenuItemType.Bus });
                        break;
                    case "CHT":
                        wrapperCollection.Add(new MenuItemWrapper { Type = MenuItemType.Chat });
                        break;
                    case "RSB":
                        wrapperCollection.Add(new MenuItemWrapper { Type = MenuItemType.TripResume });
                        break;
                    case "APT":
                        wrapperCollection.Add(new MenuItemWrapper { Type = MenuItemType.Apontamento });
                        break;
                }
            }

            return wrapperCollection;
        }

        public async Task NavigateToAsync(MenuItemType menuItem)
        {
            await NavigateToAsync(GetViewModelType(menuItem));
        }

        public async Task NavigateToLastViewModel()
        {
            // Holds text such as "1", the integer value of a MenuItemType stored by
            // GetViewModelType; the value "1" also sets App.isMonitrip before navigating.
            var lastMenuItemType = _localStorageService[LastViewModelType];
            if (lastMenuItemType == "1")//Monitriip
                App.isMonitrip = true;

            // No stored value, as after SessionEnded nulls it, sends the user to MainViewModel
            // instead of a menu screen.
            if (string.IsNullOrEmpty(lastMenuItemType))
            {
                await NavigateToAsync(typeof(MainViewModel));
            }
            else
            {
                // Only on this restore path, and only when AppType is exactly "StandAlone", is the
                // location manager started, with a TimeSpan of 5 seconds.
                if (_userSessionService.AppType == "StandAlone")
                    _locationService.InitLocationManager(TimeSpan.FromSeconds(5));

                // Convert.ToInt16 throws a FormatException on text that is not a number; the cast
                // value then goes back through GetViewModelType, which stores the same value
                // again.
                await NavigateToAsync((MenuItemType)Convert.ToInt16(lastMenuItemType));
            }
        }

        private Type GetViewModelType(MenuItemType menuItem)
        {
            // Stored before the switch, so a value with no case below is still recorded, while
            // viewModelType stays null and null is handed to navigation.
            _localStorageService[LastViewModelType] = ((int)menuItem).ToString();
            Type viewModelType = null;
            switch (menuItem)
            {
                case MenuItemType.Taxi:
                    viewModelType = typeof(MainViewModelBus); break;
                case MenuItemType.Bus:
                    viewModelType = typeof(MainViewModelFretamento); break;
                case MenuItemType.Chat:
                    viewModelType = typeof(Chat.MainViewModel); break;
                case MenuItemType.TripResume:
                    viewModelType = typeof(Resumo.Bus.MainViewModel); break;
                case MenuItemType.Apontamento:
                    viewModelType = typeof(Apontamento.MainViewModel); break;
            }

            return viewModelType;
        }

        private async Task NavigateToAsync(Type viewModelType)
        {
            // Clearing the back stack means back navigation cannot return to the screen that was
            // left.
            await _navigationService.NavigateAndClearBackStackAsync(viewModelType);
        }

        public void SessionEnded()
        {
            _localStorageService[LastViewModelType] = null;
        }
    }
}
