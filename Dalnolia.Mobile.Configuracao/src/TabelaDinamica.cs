/*
 * Realm-persisted table entry with a CodigoTabela and a PosicaoMacro string, linked to a
 * ConfiguracaoApp.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public class TabelaDinamica : RealmObject, ITabelaDinamica
    {
        [PrimaryKey] public string Id { get; set; }

        /// <summary>
        /// Setting this link adds the row to that ConfiguracaoApp's MacroConfig backlink.
        /// </summary>
        public ConfiguracaoApp ConfiguracaoApp { get; set; }

        public int CodigoTabela { get; set; }

        public string PosicaoMacro { get; set; }
    }

    public interface ITabelaDinamica : IBaseModel
    {
        int CodigoTabela { get; set; }

        string PosicaoMacro { get; set; }
    }
}
