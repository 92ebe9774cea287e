/*
 * Carries a single flag, HideHome, set once through the constructor.
 */
namespace Dalnolia.Mobile.Chat
{
    public class ChatParameters
    {
        public bool HideHome { get; private set; }

        public ChatParameters(bool hideHome)
        {
            HideHome = hideHome;
        }
    }
}
