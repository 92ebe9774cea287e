/*
 * Plain IServico from API replies: a code, its nested schedules, and service types read from the
 * JSON key "tipos". SetTipoServico replaces that list with a copy.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Triip
{
     public class ServicoResponse : IServico
    {
        public string Codigo { get; set; }

        public IEnumerable<ProgramacaoResponse> Programacao { get; set; }

        [JsonProperty("tipos")]
        public IList<TipoServico> TiposServico { get; set; }

        public void SetTipoServico(IEnumerable<TipoServico> tipos)
        {
            TiposServico = tipos.ToList();
        }
    }
}
