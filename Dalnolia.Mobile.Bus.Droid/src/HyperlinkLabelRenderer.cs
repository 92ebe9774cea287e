/*
 * Shows a HyperlinkLabel as underlined text and copies the label's Padding onto the native view.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Bus.Droid
{
    public class HyperlinkLabelRenderer : LabelRenderer
    {
        public HyperlinkLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control == null || Element == null) return;

            HyperlinkLabel hyperlinkLabel = Element as HyperlinkLabel;
            
            Control.PaintFlags |= PaintFlags.UnderlineText;
            // The casts truncate each padding value to whole pixels, e.g. 4.7 becomes 4. The
            // element must be a HyperlinkLabel for this cast to succeed.
            Control.SetPadding((int)hyperlinkLabel.Padding.Left, (int)hyperlinkLabel.Padding.Top, (int)hyperlinkLabel.Padding.Right, (int)hyperlinkLabel.Padding.Bottom);
        }
    }
}
