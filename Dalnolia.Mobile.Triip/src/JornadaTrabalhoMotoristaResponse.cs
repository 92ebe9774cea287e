/*
 * Plain holder for a numeric code, a message and a transaction id string.
 */
namespace Dalnolia.Mobile.Triip
{
    public class JornadaTrabalhoMotoristaResponse
    {
        public int Codigo { get; set; }

        public string Mensagem { get; set; }

        public string IdTransacao { get; set; }
    }
}
