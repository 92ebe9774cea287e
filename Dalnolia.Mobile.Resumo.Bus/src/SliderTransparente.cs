/*
 * Slider adding one bindable icon color setting, which XAML can set or bind like any other
 * property.
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class SliderTransparente : Slider
    {
        /// <summary>
        /// Registered as "SliderIconColor" and defaulting to Green, so the property reads Green
        /// until something sets it.
        /// </summary>
        public static readonly BindableProperty SliderIconColorProperty =
            BindableProperty.Create("SliderIconColor", typeof(SliderIconColor), typeof(SliderTransparente), SliderIconColor.Green);

        public SliderIconColor SliderIconColor
        {
            get
            {
                return (SliderIconColor)GetValue(SliderIconColorProperty);
            }
            set
            {
                SetValue(SliderIconColorProperty, value);
            }
        }
    }
}
