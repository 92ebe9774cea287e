/*
 * Tabbed main screen that puts its tab bar at the bottom on Android, keeps the view model's title
 * in step with the shown tab, and reacts to the view model's ShowHome flag. Each child tab's
 * Appearing event pushes the current tab's title into MainViewModel. An AlertaViewModel message
 * switches to the second tab.
 */
using System;
using System.ComponentModel;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Chat;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Chat
{
    public partial class MainPage : Xamarin.Forms.TabbedPage
    {
        MainViewModel ViewModel
        {
            get => BindingContext as MainViewModel;
        }
        public MainPage()
        {
            NavigationPage.SetHasBackButton(this,false);
            InitializeComponent();
            
            On<Android>().SetToolbarPlacement(ToolbarPlacement.Bottom).SetBarSelectedItemColor(Color.FromHex("#009aca"));
            foreach (var page in Children)
            {
                page.Appearing += OnAppearing;
            }

            // Needs at least two child tabs; index 1 is the second.
            MessagingCenter.Subscribe<AlertaViewModel>(this, "envio_alerta_message", (sender) =>
            {
                CurrentPage = this.Children[1];
            });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This is attached on every appearance, and the handler acts only on ShowHome.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainViewModel.ShowHome))
            {
                // The page itself and every tab go through the same check.
                ShowHome(this);

                foreach (Page page in Children)
                {
                    ShowHome(page);
                }
            }
        }

        void OnAppearing(object sender, EventArgs e)
        {
            (BindingContext as MainViewModel)?.SetTitle((CurrentPage.BindingContext as BaseViewModel)?.Title);
        }

        /// <summary>
        /// This runs only when the page is finalized.
        /// </summary>
        ~MainPage()
        {
            MessagingCenter.Unsubscribe<AlertaViewModel>(this,"envio_alerta_message");
            foreach (var page in Children)
            {
                page.Appearing -= OnAppearing;
            }
        }

        void ShowHome(Page p)
        {
            // When ShowHome is false, the page's StyleId is cleared and its back button is shown;
            // when it is true, nothing changes.
            if(!(BindingContext as MainViewModel).ShowHome)
            {
                p.StyleId = "";
                NavigationPage.SetHasBackButton(p, true);

            }
        }
    }
}
