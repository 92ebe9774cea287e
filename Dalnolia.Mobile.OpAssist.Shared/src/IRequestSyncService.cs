namespace Dalnolia.Mobile.OpAssist.Shared
{
    public enum RequestSyncType
    {
        Chat,
        DispositivoComunicacoes,
        SendApontamentosRequest,
        Logs
    }

    /// <summary>
    /// Asks the platform to run the synchronisation of the given type now, without waiting for it.
    /// </summary>
    public interface IRequestSyncService
    {
        void ExecuteNow(RequestSyncType type);
    }
}
