/*
 * Chat kinds numbered from one, so default(TipoChat), which is 0, matches no named member.
 */
namespace Dalnolia.Mobile.Chat
{
    public enum TipoChat
    {
        Individual = 1,
        Grupo = 2
    }
}
