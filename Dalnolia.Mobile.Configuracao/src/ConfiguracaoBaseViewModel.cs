/*
 * Shared base for the configuration screens: it holds the navigation, connectivity, dialog and
 * session services for subclasses, sets the configuration title, and binds ConfirmClickCommand to
 * each subclass's ExecuteConfirmClickCommand.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public abstract class ConfiguracaoBaseViewModel : BaseViewModel
    {
        protected readonly INavigationService _navigationService;
        protected readonly IConnectivityService _connectivityService;
        protected readonly IDialogService _dialogService;
        protected readonly ISessionService _userSessionService;
        /// <summary>
        /// Each subclass supplies its own confirmation logic, and the command built in this
        /// constructor calls it only when run, after subclass construction has finished.
        /// </summary>
        protected abstract Task ExecuteConfirmClickCommand();

        public ICommand ConfirmClickCommand { get; }

        protected ConfiguracaoBaseViewModel(INavigationService navigationService,
                                            IConnectivityService connectivityService,
                                            IDialogService dialogService, ISessionService userSessionService) 
                                            : base(ConfiguracaoResource.ConfiguracaoTitle)
        {
            _navigationService = navigationService;
            _connectivityService = connectivityService;
            _dialogService = dialogService;
            _userSessionService = userSessionService;

            ConfirmClickCommand = new Command(async () => await ExecuteConfirmClickCommand());
        }

        /// <summary>
        /// Single-button alert with the shared attention title and back label, used for validation
        /// and connectivity messages.
        /// </summary>
        protected async Task ShowAlert(string msg) => await _dialogService.AlertAsync(SharedResource.DefaultAttention, msg, SharedResource.DefaultBack);
    }
}
