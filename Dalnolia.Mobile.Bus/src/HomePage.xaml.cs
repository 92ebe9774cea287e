/*
 * Clears the list's selection after each tap and runs the view model's item command with the
 * clicked button's bound item.
 */
using System;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Bus
{
    public partial class HomePage : ContentPage
    {
        HomeViewModel ViewModel => BindingContext as HomeViewModel;

        public HomePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resetting SelectedItem stops a tapped row from staying highlighted.
        /// </summary>
        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            ViewModel.ItemClickCommand.Execute((sender as Button).BindingContext);
        }
    }
}
