/*
 * Stores a chat message as a Realm object, holding its content, times and status codes as plain
 * values and linking to its chat and sender.
 */
using Realms;
using System;

namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Classe de modelo da mensagem
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class Mensagem : RealmObject, IMensagem
    {
        /// <summary>
        /// Chave is the primary key, so each stored message needs a distinct value.
        /// </summary>
        [Preserve]
        [PrimaryKey]
        public string Chave { get; set; }

        [Preserve]
        public string Conteudo { get; set; }

        [Preserve]
        public string Icone { get; set; }

        [Preserve]
        public int TipoMensagem { get; set; }

        [Preserve]
        public DateTimeOffset DataHora { get; set; }

        [Preserve]
        public DateTimeOffset DataRecebimento { get; set; }

        [Preserve]
        public int Prioridade { get; set; }

        [Preserve]
        public int Estado { get; set; }

        [Preserve]
        public int EstadoEnvio { get; set; }

        /// <summary>
        /// Chat and Remetente are Realm objects, so these properties are stored as links to them.
        /// </summary>
        [Preserve]
        public Chat Chat { get; set; }

        [Preserve]
        public Remetente Remetente { get; set; }
    }
}
