/*
 * Realm-persisted application entry linked to one ConfiguracaoApp, which lists it through a
 * backlink, with an optional AplicacaoDescanso and a managed FlagAplicacao list.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Configuracao
{
    public class Aplicacao : RealmObject, IAplicacao
    {
        [PrimaryKey] public string Id { get; set; }

        public ConfiguracaoApp ConfiguracaoApp { get; set; }

        public AplicacaoDescanso Descanso { get; set; }

        /// <summary>
        /// Realm creates and owns this list, so it has no setter; change its items inside a write
        /// transaction.
        /// </summary>
        public IList<FlagAplicacao> Configuracoes { get; }

        public string Descricao { get; set; }

        public string Identificador { get; set; }

        public double TempoDescanso { get; set; }

        public bool ExibirEmMovimento { get; set; }
    }

    public interface IAplicacao : IBaseModel
    {
        string Descricao { get; set; }

        string Identificador { get; set; }

        double TempoDescanso { get; set; }

        bool ExibirEmMovimento { get; set; }
    }
}
