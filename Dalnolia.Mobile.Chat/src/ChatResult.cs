/*
 * Adds a ListaDeChats payload, named ListaChats, to the BaseWrapper base type.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Chat
{
    public class ChatResult : BaseWrapper
    {
        public ListaDeChats ListaChats { get; set; }
    }
}
