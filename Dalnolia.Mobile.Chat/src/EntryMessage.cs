using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
    /// <summary>
    /// The message entry; its look is the platform renderer's work.
    /// </summary>
    public class EntryMessage : Entry
    {
    }
}
