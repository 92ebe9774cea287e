namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Sender and name of the message that badges the groups tab.
    /// </summary>
    public interface IBadgeGrupo
    {
    }
}
