namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Marks a chat, stored or exchanged.
    /// </summary>
    public interface IChat
    {
    }
}
