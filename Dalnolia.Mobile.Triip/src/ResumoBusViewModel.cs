/*
 * Screen model for the trip summary, titled with Resource.ViagemTitle. The base class obtains the
 * item through GetDataAsync, which delegates to IResumoBusService.Get. Confirming goes to
 * InicioViagemViewModel and clears the back stack, so the summary screen is no longer reachable
 * with back navigation.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public class ResumoBusViewModel : BaseItemViewModel<ResumoBusWrapper>
    {
        private readonly IResumoBusService _resumoBusService;
        private readonly INavigationService _navigationService;
        private readonly ISessionService _sessionService;

        public ICommand ConfirmClickCommand { get; }
        public ResumoBusViewModel(
            IResumoBusService resumoBusService, 
            INavigationService navigationService, 
            ISessionService sessionService
        ) : base(Resource.ViagemTitle)
        {
            _resumoBusService = resumoBusService;
            _navigationService = navigationService;
            _sessionService = sessionService;

            ConfirmClickCommand = new Command (async () => await ExecuteConfirmClickCommand ());
        }

        protected override async Task<ResumoBusWrapper> GetDataAsync()
        {
            // No await is used, so Get runs synchronously on the calling thread and its result is
            // returned as a completed task.
            return _resumoBusService.Get();
        }

        private async Task ExecuteConfirmClickCommand()
        {
            await _navigationService.NavigateAndClearBackStackAsync<InicioViagemViewModel>();
        }
    }
}
