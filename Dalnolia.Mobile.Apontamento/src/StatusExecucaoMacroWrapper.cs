/*
 * Records where a running macro stands, and is stored as JSON by the status service: tree, element
 * and visibility ids, a rule index and two stacks held as strings.
 */
namespace Dalnolia.Mobile.Apontamento
{
    public class StatusExecucaoMacroWrapper : IStatusExecucaoMacro
    {
        public string IdArvore { get; set; }
        public string IdElementoArvore { get; set; }
        public string IdVisibilidade { get; set; }
        public int IndiceRegraVisibilidade { get; set; }
        public string PilhaVisibilidades { get; set; }
        public string PilhaRegrasVisibilidades { get; set; }

    }
}
