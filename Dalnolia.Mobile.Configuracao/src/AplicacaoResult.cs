/*
 * Server payload for one application in a configuration; ConfiguracaoService turns it into a
 * stored Aplicacao with its flags and rest application.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Configuracao
{
    public class AplicacaoResult : BaseWrapper
    {
        public string Descricao { get; set; }

        public string Identificador { get; set; }

        public Dictionary<string, string> Configuracoes { get; set; }

        /// <summary>
        /// Nested application payload that ToAplicacaoDescanso maps to the stored rest application.
        /// </summary>
        public AplicacaoResult AplicacaoDescanso { get; set; }

        public double TempoDescanso { get; set; }

        public bool ExibirEmMovimento { get; set; }
    }
}
