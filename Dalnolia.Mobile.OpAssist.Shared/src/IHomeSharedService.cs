using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    /// <summary>
    /// The app's home screen and chat, as the modules open them.
    /// </summary>
    public interface IHomeSharedService
    {
        Task OpenHomeOpAssistAsync();

        Task OpenChatAsync();
    }
}
