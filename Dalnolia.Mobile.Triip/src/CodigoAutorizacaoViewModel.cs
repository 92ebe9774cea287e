/*
 * Takes an authorization code typed by the user. On confirm, it stores the code in the session and
 * opens the destination list with the back stack cleared, so this screen cannot be returned to.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public class CodigoAutorizacaoViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly ISessionService _sessionService;

        private string _codigo = string.Empty;
        public string Codigo
        {
            get => _codigo;
            set => SetProperty(ref _codigo, value);
        }

        // Commands 
        public ICommand ConfirmClickCommand { get; }

        public CodigoAutorizacaoViewModel(INavigationService navigationService, ISessionService sessionService) : base(Resource.LinhaTitle)
        {
            _navigationService = navigationService;
            _sessionService = sessionService;
            // Wrapping the async method in a lambda makes the command fire-and-forget, so Execute
            // returns before navigation completes.
            ConfirmClickCommand = new Command(async () => await ExecuteConfirmClickCommand());
        }

        async Task ExecuteConfirmClickCommand()
        {
            // The code is set before navigating, and if the user never typed anything, the initial
            // empty string is stored.
            _sessionService.SetCodigoAutorizacao(Codigo);
            await _navigationService.NavigateAndClearBackStackAsync<DestinoViewModel>();
        }
    }
}
