/*
 * Supplies the fixed list of selectable trip types, Regular first and then Extra, building a new
 * list on each call.
 */
using Dalnolia.Mobile.Triip;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public class TipoViagemService : ITipoViagemService
    {
        public IEnumerable<TipoViagemWrapper> Get()
        {
            return new List<TipoViagemWrapper>
            {
                new TipoViagemWrapper{ TipoViagem = TipoViagem.Regular },
                new TipoViagemWrapper{ TipoViagem = TipoViagem.Extra },
            };
        }
    }
}
