/*
 * Guards buttons against repeated taps. Each click disables the native view, and a three-second
 * timer enables it again. The click handler is hooked while the view is attached to a window and
 * unhooked on detach.
 */
using System;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Dalnolia.Mobile.Bus.Bus
{
    public class BusButtonRenderer : ButtonRenderer
    {
        public BusButtonRenderer(Context context) : base(context)
        {

        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            Element.Clicked += Element_Clicked;
        }

        private async void Element_Clicked(object sender, EventArgs e)
        {
            Enabled = false;
            // Clicks within the three seconds are not delivered while the view is disabled.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                try
                {
                    Enabled = true;
                }
                catch
                {

                }
                // Returning false stops the timer after its single run.
                return false;
            });
        }

        protected override void OnDetachedFromWindow()
        {
            Element.Clicked -= Element_Clicked;
            base.OnDetachedFromWindow();
        }
    }
}
