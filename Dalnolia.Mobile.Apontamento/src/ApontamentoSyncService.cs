/*
 * Sends locally held apontamento data to the server by running the service's two posts in order on
 * the main thread: first the baixa parameter cached by the status service, then the apontamentos.
 */
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Apontamento
{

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
            // The posts run on the UI thread; the returned task finishes after they complete
            // and their exceptions reach the caller.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                // Passes the cached BaixaApontamento as is, even when it is null; the second post
                // starts only after this one completes.
                await _apontamentoService.PostPedidoBaixaApontamentosAsync(_apontamentoStatusService.BaixaApontamento);
                await _apontamentoService.PostApontamentoAsync();
            });
        }
    }
}
