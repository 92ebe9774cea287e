/*
 * Scrolls a page so a given button comes into view shortly after an entry gains focus. Each call
 * changes an application-wide Android keyboard setting and adds one more focus handler to the
 * entry.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    public static class ContentPageExtensios
    {
        public static void ScrollOnFocus(this ContentPage page, ScrollView scroll, Xamarin.Forms.Entry entry, Xamarin.Forms.Button button)
        {
            // This sets the soft input mode for the whole application, not just this page, and it
            // is set again on every call.
            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            entry.Focused += async (sender, e) =>
            {
                if (e.IsFocused)
                {
                    // The half-second wait lets the keyboard open and the layout resize before the
                    // scroll.
                    await Task.Delay(TimeSpan.FromMilliseconds(500));
                    await scroll.ScrollToAsync(button, ScrollToPosition.MakeVisible, false);
                }
            };
        }
    }
}
