/*
 * A right-aligned row with the bound Hora text followed by a check icon, which shows once the
 * bound message is in any state other than AguardandoEnvio.
 */
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Foot of an outgoing message: its time, and a check once it has left the device.
    /// </summary>
    public class StatusEnvioMensagem : StackLayout
    {
        private readonly SvgImage _enviada = new SvgImage { SvgPath = ConstantsHelper.BaseSvgPath + "Check.svg", WidthRequest = 16, HeightRequest = 16 };

        public StatusEnvioMensagem()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.End;
            // Margins are left 0, top 16, right 8 and bottom 8.
            Margin = new Thickness(0, 16, 8, 8);

            var hora = new Label { FontSize = 14, TextColor = Color.White, FontAttributes = FontAttributes.Bold };
            hora.SetBinding(Label.TextProperty, nameof(MensagemWrapper.Hora));
            Children.Add(hora);
            Children.Add(_enviada);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Worked out only when the binding context changes; a null or non-MensagemWrapper
            // context hides the check.
            _enviada.IsVisible = BindingContext is MensagemWrapper mensagem && mensagem.StatusMensagem != EstadoEnvio.AguardandoEnvio;
        }
    }
}
