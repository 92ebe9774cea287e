/*
 * Realm-persisted configuration tied to an operation id, with Aplicacoes and MacroConfig derived
 * from the Aplicacao and TabelaDinamica rows that link to it.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System.Linq;

namespace Dalnolia.Mobile.Configuracao
{
    public class ConfiguracaoApp : RealmObject, IConfiguracaoApp
    {
        [PrimaryKey] public string Id { get; set; }

        /// <summary>
        /// Not stored: Realm fills it with every Aplicacao whose ConfiguracaoApp is this object, so
        /// it cannot be set.
        /// </summary>
        [Backlink(nameof(Aplicacao.ConfiguracaoApp))] public IQueryable<Aplicacao> Aplicacoes { get; }

        [Backlink(nameof(TabelaDinamica.ConfiguracaoApp))] public IQueryable<TabelaDinamica> MacroConfig { get; }

        public int IdOperacao { get; set; }

        public string Descricao { get; set; }

        public string AplicacaoInicial { get; set; }
    }

    public interface IConfiguracaoApp : IBaseModel
    {
        int IdOperacao { get; set; }

        string Descricao { get; set; }

        string AplicacaoInicial { get; set; }
    }
}
