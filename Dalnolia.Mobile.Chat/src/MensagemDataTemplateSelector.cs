using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Selecionador de layout para mensagens
    /// </summary>
    public class MensagemDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Template de mensagem de entrada
        /// </summary>
        public DataTemplate Entrada { get; set; }

        /// <summary>
        /// Template de mensagem de saída
        /// </summary>
        public DataTemplate Saida { get; set; }

        /// <summary>
        /// Template de mensagem de alerta
        /// </summary>
        public DataTemplate Alerta { get; set; }

        /// <summary>
        /// Template de mensagem desconsiderada
        /// </summary>
        public DataTemplate Desconsiderada { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items are expected to be MensagemWrapper; any other type gives null here and the
            // switch below throws.
            var mensagemWrapper = item as MensagemWrapper;

            // Chooses the layout from the wrapper's message type, not from the stored int on
            // Mensagem.
            switch (mensagemWrapper.TipoMensagem)
            {
                case TipoMensagem.Entrada:
                    return this.Entrada;
                case TipoMensagem.Saida:
                    return this.Saida;
                case TipoMensagem.Alerta:
                    return this.Alerta;
                case TipoMensagem.Desconsiderada:
                    return this.Desconsiderada;
            }

            // A type outside the four cases gets no template, and so no layout for that item.
            return null;
        }
    }
}
