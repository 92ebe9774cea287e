using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Posts the pending messages and stores the received ones.
    /// </summary>
    public interface IMensagemSyncService : ISyncService
    {
    }
}
