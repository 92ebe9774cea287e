namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// Sender and name of the message that tells the screens the stored messages changed.
    /// </summary>
    public interface IUpdateMensagem
    {
    }
}
