/*
 * A Forms effect that lets a label wrap onto exactly two lines and ends overflowing text with an
 * ellipsis. Detaching leaves these settings in place.
 */
using Android.Text;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class LabelLineEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ((TextView) Control).SetSingleLine(false);
            ((TextView)Control).SetLines(2);
            ((TextView) Control).Ellipsize = TextUtils.TruncateAt.End;
        }

        protected override void OnDetached()
        {
            
        }
    }
}
