/*
 * Sender contract holding string Id and Nome properties.
 */
namespace Dalnolia.Mobile.Chat
{
    public interface IRemetente
    {
        string Id { get; set; }

        string Nome { get; set; }
    }
}
