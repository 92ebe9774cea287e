/*
 * Contract with one awaitable method, LoadAlertasAsync, that modules call through the app.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IDownloadChatSharedService
    {
        Task LoadAlertasAsync();
    }
}
