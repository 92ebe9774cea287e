/*
 * Shapes exchanged for an operation's configuration: the operation lists its applications and
 * macro tables, and each application carries its rest settings and a list of key/value settings.
 * Every class here except FlagAplicacaoWrapper derives from BaseWrapper and so carries an Id.
 */
using System.Collections.Generic;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public class ConfiguracaoAppWrapper : BaseWrapper
    {
        public int IdOperacao { get; set; }

        public string Descricao { get; set; }

        public string AplicacaoInicial { get; set; }

        public IEnumerable<AplicacaoWrapper> Aplicacoes { get; set; }

        public IEnumerable<TabelaDinamicaWrapper> MacroConfig { get; set; }
    }

    public class AplicacaoWrapper : BaseWrapper
    {
        public string Descricao { get; set; }

        public string Identificador { get; set; }

        public double TempoDescanso { get; set; }

        public bool ExibirEmMovimento { get; set; }

        public AplicacaoDescansoWrapper Descanso { get; set; }

        public IEnumerable<FlagAplicacaoWrapper> Configuracoes { get; set; }
    }

    public class AplicacaoDescansoWrapper : BaseWrapper
    {
        public string Identificador { get; set; }

        public string Descricao { get; set; }
    }

    public class TabelaDinamicaWrapper : BaseWrapper
    {
        public int CodigoTabela { get; set; }

        public string PosicaoMacro { get; set; }
    }

    /// <summary>
    /// A plain key/value pair, with no Id of its own.
    /// </summary>
    public class FlagAplicacaoWrapper
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
