/*
 * Server payload for one macro table entry: a table code and a macro position.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public class TabelaDinamicaResult : BaseWrapper
    {
        public int CodigoTabela { get; set; }

        public string PosicaoMacro { get; set; }
    }
}
