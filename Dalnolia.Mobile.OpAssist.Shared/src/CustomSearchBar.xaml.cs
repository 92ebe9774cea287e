/*
 * A StackLayout built from its XAML that exposes the inner text entry through a read-only property
 * and enlarges its search icon on tablets.
 */
using System.Diagnostics.Tracing;
using System.Windows.Input;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public partial class CustomSearchBar : StackLayout
    {        
        public Entry EntrySearch
        {
            get
            {
                return entrySearch;
            }
        }

        public CustomSearchBar()
        {
            InitializeComponent();
            // This must run after InitializeComponent, which creates iconSearch; on phones and
            // other idioms the icon keeps its XAML size.
            if(Device.Idiom == TargetIdiom.Tablet)
            {
                iconSearch.HeightRequest = 36;
                iconSearch.WidthRequest = 36;
            }            
        }
    }
}
