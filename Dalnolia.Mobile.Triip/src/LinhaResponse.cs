/*
 * Plain ILinha built from API JSON with Newtonsoft. The two codes are read from identificador_antt
 * and identificador_interno, and the nested services are read as ServicoResponse items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalnolia.Mobile.Triip
{
    public class LinhaResponse : ILinha
    {
        public string Codigo { get; set; }
        
        [JsonProperty("identificador_antt")]
        public string CodigoAntt { get; set; }
        [JsonProperty("identificador_interno")]
        public string CodigoInterno { get; set; }
        public string Origem { get; set; }
        public string Destino { get; set; }
        public string Observacao { get; set; }
        public string Cnpj { get; set; }
        public int IdOperacao { get; set; }

        public IEnumerable<ServicoResponse> Servicos { get; set; }
    }
}
