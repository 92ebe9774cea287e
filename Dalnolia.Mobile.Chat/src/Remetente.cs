using Realms;

namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Remetente de mensagem para um determinado chat
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class Remetente : RealmObject, IRemetente
    {
        /// <summary>
        /// Primary key, so messages from the same sender can share one Remetente row.
        /// </summary>
        [Preserve]
        [PrimaryKey]
        public string Id { get; set; }

        [Preserve]
        public string Nome { get; set; }
    }
}
