using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Apontamento
{

    /// <summary>
    /// Sends the pending write-off request first, then the pending entries.
    /// </summary>
    public class ApontamentoSyncService : BaseService, IApontamentoSyncService
    {
        private readonly IApontamentoService _apontamentoService;
        private readonly IApontamentoStatusService _apontamentoStatusService;
        public ApontamentoSyncService(IApontamentoService apontamentoService, IApontamentoStatusService apontamentoStatusService)
        {
            _apontamentoService = apontamentoService;
            _apontamentoStatusService = apontamentoStatusService;
        }

        public async Task ExecuteAsync()
        {
            // The posts are queued to the UI thread, so the returned task finishes before they run
            // and their exceptions do not reach the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _apontamentoService.PostPedidoBaixaApontamentosAsync(_apontamentoStatusService.BaixaApontamento);
                await _apontamentoService.PostApontamentoAsync();
            });
        }
    }
}
