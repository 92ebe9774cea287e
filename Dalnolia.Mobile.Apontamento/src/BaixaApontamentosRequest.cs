/*
 * Bundles any number of ApontamentoRequest items under a single KeyPedidoBaixa, so all of them
 * share one key.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class BaixaApontamentosRequest : BaseWrapper
    {
        public string KeyPedidoBaixa { get; set; }

        public IEnumerable<ApontamentoRequest> Apontamentos { get; set; }
    }
}
