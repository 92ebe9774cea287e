/*
 * Server payload for one operation's configuration; ConfiguracaoService stores it with its
 * applications and macro table entries linked to it.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Configuracao
{
    public class ConfiguracaoAppResult : BaseWrapper
    {
        public int IdOperacao { get; set; }

        public string Descricao { get; set; }

        public IEnumerable<AplicacaoResult> Aplicacoes { get; set; }

        public string AplicacaoInicial { get; set; }

        public IEnumerable<TabelaDinamicaResult> MacroConfig { get; set; }
    }
}
