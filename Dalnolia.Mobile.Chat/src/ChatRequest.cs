/*
 * Defines plain transfer shapes for a chat list. ListaDeChats groups senders and chats, and each
 * chat carries its info and messages. Every message field, including DataHora, is a string.
 */
using System.Collections.Generic;
using Dalnolia.Mobile.Extensions;

namespace Dalnolia.Mobile.Chat
{
    public class ChatInfoResponse
    {
        public long? Id { get; set; }
        public string Descricao { get; set; }
    }

    public class ChatRequest
    {
        public string Id { get; set; }
        public string Tipo { get; set; }
        public ChatInfoResponse Info { get; set; }
        /// <summary>
        /// Starts as an empty list, so code that adds messages does not have to create it first.
        /// </summary>
        public List<MensagemRequest> Mensagens { get; set; } = new List<MensagemRequest>();
    }

    public class RemetenteRequest
    {
        public string Id { get; set; }
        public string Nome { get; set; }
    }

    public class MensagemRequest
    {
        public string Chave { get; set; }
        public string Conteudo { get; set; }
        public string IdRemetente { get; set; }
        public string Icone { get; set; }
        public string Tipo { get; set; }
        public string DataHora { get; set; }
        public string Prioridade { get; set; }
        public string Estado { get; set; }
    }

    public class ListaDeChats
    {
        public List<RemetenteRequest> Remetentes { get; set; }
        public List<ChatRequest> Chats { get; set; }
    }
}
