/*
 * One entry of the server status check: a service name and its response.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public class StatusServerResult : BaseWrapper
    {
        public string Servico { get; set; }

        public string Resposta { get; set; }
    }
}
