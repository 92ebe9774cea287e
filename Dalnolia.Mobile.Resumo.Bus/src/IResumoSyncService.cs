/*
 * Extends the shared ISyncService contract with one extra member, IniciarTimer.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public interface IResumoSyncService : ISyncService
    {
        void IniciarTimer();
    }
}
