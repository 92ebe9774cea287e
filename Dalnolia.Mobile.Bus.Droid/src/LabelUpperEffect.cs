/*
 * A Forms effect that gives the native text view an all-caps input filter, replacing any filters
 * it had. Detaching does not remove it.
 */
using Android.Text;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class LabelUpperEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ((TextView)Control).SetFilters(new IInputFilter[] { new InputFilterAllCaps() });
        }

        protected override void OnDetached()
        {

        }
    }
}
