using System.Linq;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    /// <summary>
    /// Page of the trip set-up screens: with the menu icon, the toolbar opens the menu of the steps, and the
    /// platform's page renderer shows the home icon ("ShowHomeIcon") that leads back to Home.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        public BaseContentPage(bool menu)
        {
            if (menu)
            {
                StyleId = "ShowHomeIcon";
                AddMenuIcon();
            }
        }

        protected void AddMenuIcon()
        {
            if (ToolbarItems.Any())
                return;

            ToolbarItems.Add(new ToolbarItem
            {
                Text = Resource.MenuTitle,
                Command = new Command(async () => await IoCContainer.Instance.Resolve<INavigationService>().NavigateToAsync<MenuViewModel>())
            });
        }
    }
}
