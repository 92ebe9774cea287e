/*
 * Supplies the bus app's IDownloadSetorSharedService, and its LoadSetorAsync completes at once
 * without doing any work.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Bus
{
    public class DownloadSetorSharedService : IDownloadSetorSharedService
    {
        public async Task LoadSetorAsync()
        {
        }
    }
}
