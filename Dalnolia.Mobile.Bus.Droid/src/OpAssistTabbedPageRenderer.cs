/*
 * Adds badge indicators to the tabs of a tabbed page. Each tab gets a custom layout with an image
 * and a badge text view. MessagingCenter messages show the badge on tab 1 (IBadgeMensagem) or tab
 * 2 (IBadgeGrupo) unless that tab is current, and a child page's Appearing hides its badge again.
 * The native TabLayout is read by reflection from a private base-class field. Subscriptions and
 * Appearing handlers last from attach to detach.
 */
using System;
using System.Reflection;
using Android.Content;
using Google.Android.Material.Tabs;
using Android.Widget;
using Dalnolia.Mobile.Chat;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Page = Xamarin.Forms.Page;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class OpAssistTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        private TabLayout _tabLayout;

        public OpAssistTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Indices 2 and 1 are fixed tab positions, so the order of Element.Children must match
            // them.
            MessagingCenter.Subscribe<IBadgeGrupo>(this, "IBadgeGrupo", sender => MostrarBadge(2));
            MessagingCenter.Subscribe<IBadgeMensagem>(this, "IBadgeMensagem", sender => MostrarBadge(1));

            foreach (var item in Element.Children)
            {
                item.Appearing += Item_Appearing;
            }
        }

        private void MostrarBadge(int index)
        {
            // No badge is shown on the tab already being viewed. The view change is posted to the
            // main thread, so a sender on any thread can trigger it.
            if (Element.Children.IndexOf(Element.CurrentPage) != index)
            {
                Device.BeginInvokeOnMainThread(() => ShowHideBadge(index, true));
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            MessagingCenter.Unsubscribe<IBadgeGrupo>(this, "IBadgeGrupo");
            MessagingCenter.Unsubscribe<IBadgeMensagem>(this, "IBadgeMensagem");

            foreach (var item in Element.Children)
            {
                item.Appearing -= Item_Appearing;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (Element == null) return;

            // This relies on the base renderer having a private instance field named _tabLayout.
            // GetField returns null when no such field exists, and GetValue then throws.
            FieldInfo fieldInfo = typeof(Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer).GetField("_tabLayout", BindingFlags.NonPublic | BindingFlags.Instance);
            _tabLayout = (TabLayout)fieldInfo.GetValue(this);
        }

        private void Item_Appearing(object sender, EventArgs e)
        {
            // The sender is the child page, and its position among the children is its tab index.
            var index = Element.Children.IndexOf(sender as Page);
            ShowHideBadge(index, false);
        }

        private void ShowHideBadge(int position, bool visible)
        {
            var tab = _tabLayout.GetTabAt(position);
            // badgeText exists only after SetTabIcon has installed the tabmenu custom view on this
            // tab.
            var textView = tab.CustomView.FindViewById<TextView>(Resource.Id.badgeText);
            textView.Visibility = visible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
        }

        protected override void SetTabIcon(TabLayout.Tab tab, FileImageSource icon)
        {
            base.SetTabIcon(tab, icon);
            // The custom view replaces the default tab content, so the icon and badge are drawn
            // from tabmenu.
            tab.SetCustomView(Resource.Layout.tabmenu);
            var image = tab.CustomView.FindViewById<ImageView>(Resource.Id.badgeIcon);
            // The tab's own text becomes a single space, so only the custom view's image shows.
            tab.SetText(" ");

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets the image is 32 by 32 pixels.
                image.LayoutParameters.Height = 32;
                image.LayoutParameters.Width = 32;
            }

            // The icon set by the base call becomes the background of the custom view's image.
            image.SetBackgroundDrawable(tab.Icon);
        }
    }
}
