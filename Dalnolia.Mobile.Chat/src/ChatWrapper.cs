/*
 * Display holder for one chat; Id defaults to the UTC tick count at construction.
 */
using System;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Chat
{
    public class ChatWrapper
    {
        public long Id { get; set; } = DateTime.UtcNow.Ticks;
        public TipoChat TipoChat { get; set; }
        public ChatInfoResponse Info { get; set; }
        public List<MensagemWrapper> Mensagens { get; }
    }
}
