/*
 * Holds a line's code, description and identifier with its nested list of EnlaceResponse records.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public class LinhaResponse
    {
        public long Codigo { get; set; }
        public string Descricao { get; set; }
        public string Identificador { get; set; }
        public List<EnlaceResponse> Enlaces { get; set; }
    }
}
