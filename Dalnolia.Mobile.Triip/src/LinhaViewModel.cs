/*
 * Drives the line-selection screen. It loads today's lines through the line service, filters them
 * by typed text, and on selection stores the chosen service codes in the session before moving to
 * the destination screen. A refresh command downloads updated line data when the device is online,
 * then reloads the list and the stored update date. The empty-list flag and the update text are
 * pushed to the view by raising property changes after each load.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Shared;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Triip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public class LinhaViewModel : BaseListSearchViewModel<LinhaWrapper>
    {
        private readonly ILinhaService _linhaService;
        private readonly ISessionService _sessionService;
        private readonly INavigationService _navigationService;
        private readonly IDialogService _dialogService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IDownloadMonitriipSharedService _downloadMonitriipSharedService;
        private readonly IConnectivityService _connectivityService;
        /// <summary>
        /// True when the session holds at least one trip in execution; a null collection counts as
        /// none.
        /// </summary>
        public bool ViagemIniciada => _sessionService.ViagemEmExecucao?.Any() == true;
        public override string SearchPlaceholder => Resource.LinhaSearchPlaceholder;
        public ICommand AtualizarCommand { get; }
        public DateTimeOffset? DataAtualizacao { get; set; }
        public string TextoAtualizacaoLinhas { get; private set; }
        /// <summary>
        /// Depends on DataLoaded from the base class; until it is true, the list is never reported
        /// as empty.
        /// </summary>
        public bool SemLinhas
        {
            get
            {
                return DataLoaded && !Items.Any();
            }
        }

        public LinhaViewModel(
            ILinhaService linhaService,
            ISessionService sessionService,
            INavigationService navigationService,
            IDialogService dialogService,
            IDownloadMonitriipSharedService downloadMonitriipSharedService,
            IUserInteractionService userInteractionService,
            IConnectivityService connectivityService) : base(Resource.LinhaTitle)
        {
            _linhaService = linhaService;
            _sessionService = sessionService;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _downloadMonitriipSharedService = downloadMonitriipSharedService;
            _userInteractionService = userInteractionService;
            _connectivityService = connectivityService;
            AtualizarCommand = new Command(async () => await ExecuteAtualizarCommand());

            // Reads the last line update date from the session at construction, so the view has it
            // before any refresh.
            AtualizarData();
        }

        protected override async Task ExecuteItemClickCommand(LinhaWrapper item)
        {
            // The query is lazy and is re-run against Items each time it is enumerated, here by
            // Select, Count and FirstOrDefault.
            var items = Items.Where(w => w.Selecionado);
            var codigos = items.Select(s => s.ServicoCodigo).ToArray();

            if (codigos.Length == 0)
            {
                return;
            }

            // A single selection skips the compatibility check. Two or more selections must pass
            // HasDadosCompativeis; otherwise an alert is shown and the session is left untouched.
            if(items.Count() > 1 && !_linhaService.HasDadosCompativeis(codigos))
            {
                await _dialogService.AlertAsync(Resource.DefaultAlertTitle, Resource.LinhasSemDadosCompativeis, Shared.SharedResource.DefaultBack);
                return;
            }

            // The ANTT code is taken from the first selected item only; an empty selection has
            // already returned above.
            _sessionService.SetServicosCodigo(codigos, items.FirstOrDefault().AnttCodigo);

            // Clearing the back stack makes the destination screen the root, so back navigation
            // does not return to this list.
            await _navigationService.NavigateAndClearBackStackAsync<DestinoViewModel>();
        }

        /// <summary>
        /// Has no await, so the Realm query runs synchronously on the calling thread and the list
        /// is already built when the task completes.
        /// </summary>
        protected override async Task<IEnumerable<LinhaWrapper>> GetDataAsync()
        {
            return _linhaService.Get();
        }

        protected override async Task OnDataLoadedAsync()
        {
            await base.OnDataLoadedAsync();

            // Empty text hides the update label when the session has no update date.
            TextoAtualizacaoLinhas = DataAtualizacao.HasValue ? Resource.AtualizacaoLinhas : string.Empty;

            RaisePropertyChanged(nameof(TextoAtualizacaoLinhas));
            RaisePropertyChanged(nameof(SemLinhas));
        }

        protected override IEnumerable<LinhaWrapper> OnFilterItems(IEnumerable<LinhaWrapper> list)
        {
            // Matches the composed Descricao (origin, destination and note), the internal
            // identifier or the bus type against TextFilter.
            return list.Where(w => w.Descricao.IgnoreCase(TextFilter)
                    || w.Identificador.IgnoreCase(TextFilter)
                    || w.TipoOnibus.IgnoreCase(TextFilter));
        }

        private async Task ExecuteAtualizarCommand()
        {
            // Connectivity is checked first, so no loading dialog opens while offline.
            if (!_connectivityService.IsConnected)
            {
                await _dialogService.AlertAsync(SharedResource.DefaultAttention, Resource.InternetConnectionError, Shared.SharedResource.DefaultBack);
                return;
            }

            // The error is captured instead of being shown inside the catch, so the loading dialog
            // closes and the list reloads first; the alert then appears over the refreshed list.
            Exception erro = null;
            try
            {
                await _userInteractionService.OpenLoadingAsync(Resource.AtualizandoDados);
                await _downloadMonitriipSharedService.LoadAtualizacaoLinhasAsync();
            }
            catch (Exception ex)
            {
                erro = ex;
            }
            finally
            {
                await _userInteractionService.CloseLoadingAsync();
                // Reloads even after a failed download, so the list shows whatever local data
                // remains.
                await base.RefreshDataAsync();
            }

            if (erro != null)
            {
                await _dialogService.AlertAsync(SharedResource.DefaultAttention, erro.Message, Shared.SharedResource.DefaultBack);
                return;
            }


            // Reached only on success, so a failed download keeps the previous update date.
            AtualizarData();
        }

        private void AtualizarData()
        {
            // The auto-property raises no notification of its own, so the view learns of the new
            // value only through this call.
            DataAtualizacao = _sessionService.DataAtualizacaoLinha;
            RaisePropertyChanged(nameof(DataAtualizacao));
        }
    }
}
