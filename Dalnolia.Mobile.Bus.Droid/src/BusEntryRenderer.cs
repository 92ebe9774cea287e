/*
 * Renders the shared OpAssistEntry on Android. When the native control is created, it maps the
 * entry's horizontal alignment to gravity, then pads and skins the box. Afterwards it mirrors the
 * entry's FocusElement flag into native focus and the soft keyboard: a change of FocusElement, or
 * the text becoming empty, re-applies the flag. True shows the keyboard with focus, and false
 * clears focus and hides it.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Platform.Android;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class BusEntryRenderer : EntryRenderer
    {
        public BusEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // The cast assumes the element is an OpAssistEntry; the property handler below
                // makes the same assumption.
                var opAssistEntry = Element as OpAssistEntry;
                // Start and End also center vertically, while Center falls to the default and
                // centers on both axes.
                switch (opAssistEntry.HorizontalTextAlignment)
                {
                    case Xamarin.Forms.TextAlignment.Start:
                        Control.Gravity = Android.Views.GravityFlags.Start | Android.Views.GravityFlags.CenterVertical;
                        break;
                    case Xamarin.Forms.TextAlignment.End:
                        Control.Gravity = Android.Views.GravityFlags.End | Android.Views.GravityFlags.CenterVertical;
                        break;
                    default:
                        Control.Gravity = Android.Views.GravityFlags.Center;
                        break;
                }
                // The padding is in native pixels: 24 on the left and right, none on the top and
                // bottom.
                Control.SetPadding(24, 0, 24, 0);
                Control?.SetBackgroundResource(Resource.Drawable.entry_box_template);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Emptying the text also triggers this, so a cleared field re-shows the keyboard when
            // FocusElement is true and hides it when it is false.
            if (e.PropertyName == OpAssistEntry.FocusElementProperty.PropertyName || 
                (e.PropertyName == Entry.TextProperty.PropertyName && string.IsNullOrEmpty(Control.Text)))
            {
                var manager = Control.Context.GetSystemService(Context.InputMethodService) as InputMethodManager;
                if ((Element as OpAssistEntry).FocusElement)
                {
                    RequestFocus();
                    manager.ShowSoftInput(Control, ShowFlags.Forced);
                }
                else
                {
                    ClearFocus();
                    manager.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
                }
            }
        }
    }
}
