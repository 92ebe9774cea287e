/*
 * Returns the trip types to choose from.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Triip
{
    public interface ITipoViagemService
    {
        IEnumerable<TipoViagemWrapper> Get();
    }
}
