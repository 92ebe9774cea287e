using Xamarin.Forms;

namespace Dalnolia.Mobile.Plugin
{
    /// <summary>
    ///     An image drawn from an SVG kept as an embedded resource; SvgPath is the resource's name. Drawing it
    ///     is the platform renderer's work.
    /// </summary>
    public class SvgImage : View
    {
        public static readonly BindableProperty SvgPathProperty =
            BindableProperty.Create(nameof(SvgPath), typeof(string), typeof(SvgImage));

        public string SvgPath
        {
            get => (string)GetValue(SvgPathProperty);
            set => SetValue(SvgPathProperty, value);
        }
    }
}
