using Realms;

namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Classe de modelo de resposta rápida.
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class RespostaRapida : RealmObject
    {
        /// <summary>
        /// Primary key, so each quick reply keeps a unique Id in Realm.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public long Id { get; set; }

        [Preserve]
        public string Descricao { get; set; }
    }
}
