/*
 * Group source contract that lists GrupoWrapper items and marks one read by its string id.
 */
using System.Collections.Generic;

namespace Dalnolia.Mobile.Chat
{
    public interface IGrupoService
    {
        IEnumerable<GrupoWrapper> Get();

        void MarcarLida(string id);
    }
}
