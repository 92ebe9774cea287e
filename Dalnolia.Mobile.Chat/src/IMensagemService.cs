/*
 * Message store contract that reads by group id, lists quick replies, saves text with an optional
 * icon and clears chats.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Chat
{
    public interface IMensagemService
    {
        IEnumerable<MensagemWrapper> Get(string grupoId);

        IEnumerable<string> GetRespostas();

        void SaveMensagem(string mensagem, string chatId, string icone = null);

        void RemoveChats();
    }
}
