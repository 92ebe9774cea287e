/*
 * Supplies the bus app's IDownloadApontamentoSharedService, whose two load methods complete at
 * once without doing any work.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Bus
{
    public class DownloadApontamentoSharedService : IDownloadApontamentoSharedService
    {
        public async Task LoadArvoreFromServerAsync()
        {
        }

        public async Task LoadSetorAsync()
        {
        }
    }
}
