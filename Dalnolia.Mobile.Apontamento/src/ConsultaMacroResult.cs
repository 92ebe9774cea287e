/*
 * Holds a result tied to one Campo: a Retorno string, a Valido flag, and a ChamadaFuncao with its
 * list of string Parametros.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class ConsultaMacroResult : BaseWrapper
    {
        public string Campo { get; set; }

        public string Retorno { get; set; }

        public bool Valido { get; set; }

        public string ChamadaFuncao { get; set; }

        public IEnumerable<string> Parametros { get; set; }
    }
}
