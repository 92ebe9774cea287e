/*
 * Extends the Xamarin.Forms Entry with two bindable properties, FocusElement and MaskValid. Their
 * values are kept in the bindable property store, so XAML, styles and bindings can set them like
 * any built-in Entry property.
 */
namespace Dalnolia.Mobile.OpAssist.Shared
{
    using Xamarin.Forms;

    public class OpAssistEntry : Entry
    {
        public OpAssistEntry()
        {
            // This overrides the null default declared on MaskValidProperty, so a new entry
            // reports false until it is set. Null can still be assigned later as a third state.
            this.MaskValid = false;
        }

        /// <summary>
        /// With the OneWay default, a binding passes values from its source into the entry but not
        /// back out.
        /// </summary>
        public static readonly BindableProperty FocusElementProperty = BindableProperty.Create(
            propertyName: "FocusElement",
            returnType: typeof(bool),
            declaringType: typeof(OpAssistEntry),
            defaultValue: default(bool),
            defaultBindingMode: BindingMode.OneWay);

        public bool FocusElement
        {
            get { return (bool)GetValue(FocusElementProperty); }
            set { SetValue(FocusElementProperty, value); }
        }

        public static readonly BindableProperty MaskValidProperty = BindableProperty.Create(
            propertyName: "MaskValid",
            returnType: typeof(bool?),
            declaringType: typeof(OpAssistEntry),
            defaultValue: default(bool?),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindible, oldValue, newValue) =>
            {
            });

        public bool? MaskValid
        {
            get
            {
                return (bool?)GetValue(MaskValidProperty);
            }
            set
            {
                SetValue(MaskValidProperty, value);
            }
        }
    }
}
