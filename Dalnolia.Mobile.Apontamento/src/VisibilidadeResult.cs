/*
 * Describes one visibility entry keyed by PosicaoVisibilidade. Its flags mark a new visibility,
 * saving the current one, restoring the previous one, or a complementary one, and it carries its
 * list of RegraVisibilidadeResult rules.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class VisibilidadeResult : BaseWrapper
    {
        public string PosicaoVisibilidade { get; set; }

        public bool NovaVisibilidade { get; set; }

        public bool SalvarVisibilidadeAtual { get; set; }

        public bool RestaurarVisibilidadeAnterior { get; set; }

        public bool VisibilidadeComplementar { get; set; }

        public IEnumerable<RegraVisibilidadeResult> RegrasVisibilidade { get; set; }
    }
}
