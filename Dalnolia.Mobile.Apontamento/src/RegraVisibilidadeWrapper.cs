/*
 * Data holder for one visibility rule: a position, an element type and an Invisivel flag.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Apontamento
{
    public class RegraVisibilidadeWrapper : BaseWrapper
    {
        public string PosicaoVisivel { get; set; }
        public bool Invisivel { get; set; }
        public string TipoElemento { get; set; }
    }
}
