/*
 * The server's current FCV and terminal codes, which LoadTrocaEnlaceAsync reads.
 */
namespace Dalnolia.Mobile.Resumo.Bus
{
    public class TrocaFCVEnlaceResponse
    {
        public long CodigoFCVAtual { get; set; }
        public long CodigoTerminalAtual { get; set; }
    }
}
