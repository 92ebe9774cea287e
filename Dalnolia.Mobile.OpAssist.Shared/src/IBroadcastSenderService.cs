namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// Tells the navigation app about the collection (NavegadorEvents), through the platform.
    /// </summary>
    public interface IBroadcastSenderService
    {
        void SendInicioColetaBroadcast();

        void SendFimColetaBroadcast();

        void SendFimSessaoAssistente();
    }
}
