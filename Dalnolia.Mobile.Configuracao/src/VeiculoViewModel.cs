/*
 * Lists vehicles page by page, filtered by text, and records the chosen one in the session.
 * Loading goes through the base class: GetDataAsync asks the vehicle service for the current
 * filter and _page, and SetDataLoadedAsync appends the results and either advances _page or marks
 * the end with -1. Changing TextFilter resets paging and reloads, and InfiniteScrollCommand
 * fetches the next page until the end marker is set. Choosing an item either closes a modal and
 * broadcasts the change or navigates to OperacaoViewModel, depending on the navigation parameter.
 * AtualizarCommand reloads vehicles from the server and then refreshes the shown update time.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public class VeiculoViewModel : BaseDataViewModel<IEnumerable<VeiculoWrapper>>, IChangeVeiculo
    {
        /// <summary>
        /// Set only by InitializeAsync(object) when it receives a VeiculoParameter; while null,
        /// item clicks take the navigate path.
        /// </summary>
        private VeiculoParameter _parameter;
        private const int DefaultPage = 1;
        private readonly IVeiculoService _veiculoService;
        private readonly INavigationService _navigationService;
        private readonly IConnectivityService _connectivityService;
        private readonly ISessionService _userSessionService;
        private readonly IConfiguracaoService _configuracaoService;
        private readonly IUserInteractionService _userInteractionService;
        protected readonly IDialogService _dialogService;

        private string _textFilter;
        /// <summary>
        /// Next page to request; -1 means the last request returned nothing, and no further pages
        /// are fetched until TextFilter resets it.
        /// </summary>
        private int _page = DefaultPage;

        public string SearchPlaceholder => ConfiguracaoResource.VeiculoSearchPlaceholder;
        public ICommand InfiniteScrollCommand { get; }
        public ICommand AtualizarCommand { get; }
        public ICommand ItemClickCommand { get; }
        public ObservableCollection<VeiculoWrapper> Items { get; }

        public string TextFilter
        {
            get => _textFilter;
            set
            {
                _textFilter = value;
                _page = DefaultPage;
                Items.Clear();
                // Not awaited, so the setter returns before the first page of the new filter is
                // loaded.
                RefreshDataAsync();
            }
        }

        public DateTimeOffset? DataAtualizacao { get; set; }

        public VeiculoViewModel(IVeiculoService veiculoService,
            INavigationService navigationService,
            ISessionService userSessionService,
            IConfiguracaoService configuracaoService,
            IUserInteractionService userInteractionService,
            IConnectivityService connectivityService,
            IDialogService dialogService)
            : base(ConfiguracaoResource.ConfiguracaoTitle)
        {
            _veiculoService = veiculoService;
            _navigationService = navigationService;
            _configuracaoService = configuracaoService;
            _userInteractionService = userInteractionService;
            _connectivityService = connectivityService;
            _userSessionService = userSessionService;
            _dialogService = dialogService;

            Items = new ObservableCollection<VeiculoWrapper>();
            InfiniteScrollCommand = new Command(async () =>
            {
                // Skips the request once SetDataLoadedAsync has set the end marker -1.
                if (_page < 1)
                    return;

                await RefreshDataAsync();
            });

            ItemClickCommand = new Command<VeiculoWrapper>(async item =>
            {
                await ExecuteItemClickCommand(item);
            });

            AtualizarCommand = new Command(async () =>
            {
                await ExecuteAtualizarCommand();
            });

            AtualizarData();
        }

        public override async Task InitializeAsync(object navigationData)
        {
            await base.InitializeAsync();

            // Any other navigationData leaves _parameter unchanged.
            if (navigationData is VeiculoParameter p)
            {
                _parameter = p;
            }

            await InitializeAsync();
        }
        
        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
        }

        protected override async Task SetDataLoadedAsync(IEnumerable<VeiculoWrapper> data)
        {
            if (data.Any())
            {
                Items.AddRange(data);
                _page += 1;
            }
            else
            {
                // Example: pages 1 and 2 return vehicles, so _page reaches 3; page 3 returns none,
                // _page becomes -1 and InfiniteScrollCommand ignores further scrolls.
                _page = -1;
            }
        }

        private async Task ExecuteItemClickCommand(VeiculoWrapper item)
        {
            // A null parameter or Fechar false falls through to the navigate path.
            if (_parameter?.Fechar ?? false)
            {
                _userSessionService.SetVeiculo(item, false);
                await _navigationService.CloseModalAsync();
                // Notifies subscribers listening on IChangeVeiculo under this message key after
                // the modal closes; the session already holds the new vehicle.
                MessagingCenter.Send<IChangeVeiculo>(this,
                    "update_veiculo_message");
                return;
            }

            _userSessionService.SetVeiculo(item, true);
            await _navigationService.NavigateToAsync<OperacaoViewModel>();
        }

        protected override async Task<IEnumerable<VeiculoWrapper>> GetDataAsync()
        {
            return await Task.Run(() =>
            {
                // The synchronous service call runs on a pool thread, reading TextFilter and _page
                // at the moment it executes.
                return _veiculoService.Get(TextFilter, _page);
            });
        }

        async Task ExecuteAtualizarCommand()
        {
            if (!_connectivityService.IsConnected)
            {
                await _dialogService.AlertAsync(SharedResource.DefaultAttention,
                    ConfiguracaoResource.InternetConnectionError,
                    SharedResource.DefaultBack);
                return;
            }

            try
            {
                // The finally block closes this loading indicator on both success and failure.
                await _userInteractionService.OpenLoadingAsync("Atualizando...");
                await _configuracaoService.LoadVeiculosFromServer();
            }
            catch (Exception ex)
            {
                await _dialogService.AlertAsync(SharedResource.DefaultAttention, ex.Message, SharedResource.DefaultBack);
                // Returning here skips AtualizarData, so the shown update time changes only after
                // a successful load.
                return;
            }
            finally
            {
                await _userInteractionService.CloseLoadingAsync();
            }

            AtualizarData();
        }

        private void AtualizarData()
        {
            DataAtualizacao = _userSessionService.DataAtualizacaoVeiculo;
            // DataAtualizacao is an auto-property that raises no notification itself, so the
            // change is announced here.
            RaisePropertyChanged(nameof(DataAtualizacao));
        }
    }
}
