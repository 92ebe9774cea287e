/*
 * One protocol packet: a header set at construction plus the message body, whose type Receive
 * inspects.
 */
namespace Dalnolia.Mobile.Plugin
{
    public class Pacote
    {
        public Pacote(CabecalhoPacote cabecalho)
        {
            this.Cabecalho = cabecalho;
        }

        public CabecalhoPacote Cabecalho { get; private set; }
        public Mensagem Mensagem { get; set; }

        public override string ToString()
        {
            return string.Format("[Pacote: Cabecalho={0}, Mensagem={1}]", Cabecalho, Mensagem);
        }
    }
}
