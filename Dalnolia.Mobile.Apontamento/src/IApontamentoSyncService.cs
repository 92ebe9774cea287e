using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Apontamento
{
    /// <summary>
    /// Sends the closed entries; the platform runs it for RequestSyncType.SendApontamentosRequest.
    /// </summary>
    public interface IApontamentoSyncService : ISyncService
    {
    }
}
