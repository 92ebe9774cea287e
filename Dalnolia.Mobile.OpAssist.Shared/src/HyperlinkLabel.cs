using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// A label drawn as a link (underlined by the platform renderer). With a Command it takes the tap
    /// itself and runs the command; without one, taps go to the recognizers around it.
    /// </summary>
    public class HyperlinkLabel : Label
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(HyperlinkLabel),
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    if (oldValue == null && newValue != null)
                        ((HyperlinkLabel)bindable).GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(() => ((HyperlinkLabel)bindable).ExecuteCommand())
                        });
                });

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private void ExecuteCommand()
        {
            if (Command?.CanExecute(null) == true)
                Command.Execute(null);
        }
    }
}
