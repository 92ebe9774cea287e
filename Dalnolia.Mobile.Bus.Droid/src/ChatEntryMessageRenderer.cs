/*
 * Styles the chat message input. Once the native control exists, it gets the chat text background,
 * start-aligned and vertically centered text, and padding that depends on the device idiom.
 * Whenever the text becomes empty, it drops focus and hides the soft keyboard.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Platform.Android;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class ChatEntryMessageRenderer : EntryRenderer
    {
        public ChatEntryMessageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                return;
            }

            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            // The resource background set here replaces the transparent color set on the line
            // before.
            Control?.SetBackgroundResource(Resource.Drawable.chat_text_message_template);
            Control.Gravity = Android.Views.GravityFlags.Start | Android.Views.GravityFlags.CenterVertical;
            // On tablets the Forms element also gets a 32-unit horizontal and 8-unit vertical
            // margin, plus symmetric 24-pixel padding. Phones get 16 pixels on the left and 8 on
            // the right.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Element.Margin = new Thickness(32, 8);
                Control.SetPadding(24, 0, 24, 0);
            }
            else
            {
                Control.SetPadding(16, 0, 8, 0);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // This fires only when Text changes to null or empty; any other property or non-empty
            // text is ignored.
            if (e.PropertyName == Entry.TextProperty.PropertyName && string.IsNullOrEmpty(Control.Text))
            {
                var manager = Control.Context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                ClearFocus();
                manager.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
            }
        }
    }
}
