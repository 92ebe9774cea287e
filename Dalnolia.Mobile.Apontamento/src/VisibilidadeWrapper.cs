/*
 * Non-Realm counterpart of Visibilidade with the same position and flags. It holds its rules as a
 * plain list of RegraVisibilidadeWrapper instead of a backlink query.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class VisibilidadeWrapper : BaseWrapper
    {
        public string PosicaoVisibilidade { get; set; }
        public bool NovaVisibilidade { get; set; }
        public bool SalvarVisibilidadeAtual { get; set; }
        public bool RestaurarVisibilidadeAnterior { get; set; }
        public bool VisibilidadeComplementar { get; set; }
        public IList<RegraVisibilidadeWrapper> RegrasVisibilidade { get; set; }
    }
}
