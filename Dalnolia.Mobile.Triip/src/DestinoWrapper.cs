/*
 * Holds a direction as an int plus its display text; the enum constructor uses the member name as
 * the text.
 */
namespace Dalnolia.Mobile.Triip
{
    public class DestinoWrapper
    {
        public int SentidoLinha { get; set; }
        public string Descricao { get; set; }

        public DestinoWrapper()
        {
        }

        public DestinoWrapper(SentidoLinha sentido)
        {
            SentidoLinha = (int)sentido;
            Descricao = sentido.ToString();
        }
    }
}
