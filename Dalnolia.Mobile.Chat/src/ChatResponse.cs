/*
 * Implements IChat without adding any members of its own.
 */
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Chat
{
    public class ChatResponse : IChat
    {
    }
}
