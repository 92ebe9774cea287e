/*
 * Contract with one awaitable method, LoadArvoreFromServerAsync, that modules call through the
 * app.
 */
using System.Threading.Tasks;

namespace Dalnolia.Mobile.OpAssist.Shared
{
    public interface IDownloadApontamentoSharedService
    {
        Task LoadArvoreFromServerAsync();
    }
}
