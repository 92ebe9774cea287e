/*
 * Internal contract pairing a nullable long Id with a description.
 */
namespace Dalnolia.Mobile.Chat
{
    interface IChatInfo
    {
        long? Id { get; set; }

        string Descricao { get; set; }
    }
}
