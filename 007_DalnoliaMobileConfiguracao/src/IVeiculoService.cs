using System.Collections.Generic;
using Dalnolia.Mobile.LocalStorage;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using Dalnolia.Mobile.Extension;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Returns vehicles matching a filter, one page at a time, with page as the page index.
    /// </summary>
    public interface IVeiculoService
    {
        IEnumerable<VeiculoWrapper> Get(string filter, int page);
    }
}
