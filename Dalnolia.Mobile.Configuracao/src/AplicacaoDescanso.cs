/*
 * Realm-persisted record holding a description and an identifier, referenced by
 * Aplicacao.Descanso.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public class AplicacaoDescanso : RealmObject, IAplicacaoDescanso
    {
        /// <summary>
        /// Realm keeps at most one row per Id value.
        /// </summary>
        [PrimaryKey] public string Id { get; set; }

        public string Descricao { get; set; }

        public string Identificador { get; set; }
    }

    public interface IAplicacaoDescanso : IBaseModel
    {
        string Descricao { get; set; }

        string Identificador { get; set; }
    }
}
