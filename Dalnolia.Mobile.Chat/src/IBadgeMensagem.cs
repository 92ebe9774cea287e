namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Sender and name of the message that badges the messages tab.
    /// </summary>
    public interface IBadgeMensagem
    {
    }
}
