/*
 * Data holder for one macro query: the field, a function call with its parameters, the returned
 * text and whether it was valid.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Apontamento
{
    public class ConsultaMacroWrapper : BaseWrapper
    {
        public string Campo { get; set; }
        public string Retorno { get; set; }
        public bool Valido { get; set; }
        public string ChamadaFuncao { get; set; }
        public IEnumerable<string> Parametros { get; set; }
    }
}
