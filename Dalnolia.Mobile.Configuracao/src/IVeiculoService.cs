/*
 * Contract returning VeiculoWrapper items for a text filter and a page number.
 */
using System.Collections.Generic;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public interface IVeiculoService
    {
        IEnumerable<VeiculoWrapper> Get(string filter, int page);
    }
}
