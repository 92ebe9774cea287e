/*
 * Plain data holder for a ticket: its number, the Aterro and Residuo texts, start and end
 * timestamps with offsets, and integer PesoInicio, PesoFim and PesoLiquido values.
 */
using System;

namespace Dalnolia.Mobile.Apontamento
{
    public class TicketPesagem
    {
        public long NumeroTicket { get; set; }
        public string Aterro { get; set; }
        public string Residuo { get; set; }
        public DateTimeOffset DataHoraInicio { get; set; }
        public DateTimeOffset DataHoraFim { get; set; }
        public int PesoInicio { get; set; }
        public int PesoFim { get; set; }
        public int PesoLiquido { get; set; }
    }
}
