/*
 * Defines the shape of an API payload: a list of AlertaResponse, which matches IAlerta field for
 * field, and a list of RespostaRapidaResponse under Mensagens.
 */
using System.Collections.Generic;
using Dalnolia.Mobile.Extensions;
using Realms;

namespace Dalnolia.Mobile.Chat
{
    public class AlertaResponse : IAlerta
    {
        public long Id { get; set; }
        public string Icone { get; set; }
        public string Descricao { get; set; }
        public bool Critico { get; set; }
    }

    public class ApiDataResponse
    {
        public IEnumerable<AlertaResponse> Alertas { get; set; }

        public IEnumerable<RespostaRapidaResponse> Mensagens { get; set; }
    }


    public class RespostaRapidaResponse
    {
        public long Id { get; set; }
        public string Descricao { get; set; }
    }


}
