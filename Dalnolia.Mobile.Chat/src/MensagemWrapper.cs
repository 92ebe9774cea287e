/*
 * Display model for one message; Icone reads back an embedded SVG path, e.g. setting "x" gives
 * "Dalnolia.Mobile.OpAssist.Shared.Images.x.svg".
 */
namespace Dalnolia.Mobile.Chat
{
    public class MensagemWrapper
    {
        private string _icone;

        public string Id { get; set; }
        public EstadoEnvio StatusMensagem { get; set; }
        public TipoMensagem TipoMensagem { get; set; }
        public string Hora { get; set; }
        public string Texto { get; set; }
        public string Responsavel { get; set; }

        public string Icone
        {
            get => $"{ConstantsHelper.BaseSvgPath}{_icone}.svg";
            set { _icone = value; }
        }
    }
}
