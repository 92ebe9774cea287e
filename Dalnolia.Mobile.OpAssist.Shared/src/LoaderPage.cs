/*
 * Builds a centred stack of a running ActivityIndicator above a label, and copies the bindable
 * Text property into that label.
 */
using Xamarin.Forms;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// A running activity indicator with Text below it, filling the page while it loads.
    /// </summary>
    public class LoaderPage : ContentView
    {
        /// <summary>
        /// The property-changed callback writes each new Text into _label, so values set later by
        /// bindings or XAML reach the label. The cast requires the bindable to be a LoaderPage.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LoaderPage),
                propertyChanged: (bindable, oldValue, newValue) => ((LoaderPage)bindable)._label.Text = (string)newValue);

        /// <summary>
        /// Created by a field initialiser, before any constructor body runs, so the Text callback
        /// always finds it.
        /// </summary>
        private readonly Label _label = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public LoaderPage()
        {
            // The style is looked up by resource key at run time rather than fixed now.
            _label.SetDynamicResource(StyleProperty, "lblDefaultMedium");

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { new ActivityIndicator { IsRunning = true }, _label }
            };
        }
    }
}
