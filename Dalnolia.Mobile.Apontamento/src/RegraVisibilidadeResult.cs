/*
 * One visibility rule: a PosicaoVisivel string paired with an Invisivel flag.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Apontamento
{
    public class RegraVisibilidadeResult : BaseWrapper
    {
        public string PosicaoVisivel { get; set; }

        public bool Invisivel { get; set; }
    }
}
