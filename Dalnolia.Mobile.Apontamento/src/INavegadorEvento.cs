namespace Dalnolia.Mobile.Apontamento
{
    /// <summary>
    /// Sender of the "navegador_event_receiver" message, with the navigation app's event as argument.
    /// </summary>
    public interface INavegadorEvento
    {
    }
}
