/*
 * Holds the title and ShowHome state for the chat's main view model. Navigation data of type
 * ChatParameters can turn ShowHome off.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;

namespace Dalnolia.Mobile.Chat
{
    public class MainViewModel : BaseViewModel
    {
        public MainViewModel() : base(string.Empty)
        {
        }

        public bool ShowHome { get; set; } = true;
        public void SetTitle(string title)
        {
            Title = title;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            await base.InitializeAsync(navigationData);

            if (navigationData is ChatParameters parameters)
            {
                ShowHome = !parameters.HideHome;
                // ShowHome is an auto-property with no notification of its own, so the change is
                // raised here for bound views.
                RaisePropertyChanged(nameof(ShowHome));
            }
        }
    }
}
