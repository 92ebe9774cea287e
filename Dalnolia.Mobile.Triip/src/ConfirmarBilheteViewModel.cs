/*
 * Shows a confirmed ticket's code and offers two ways out of a modal: one only closes the modal,
 * the other closes it and then navigates back as well. The code arrives only through
 * InitializeAsync, which reads it from a ConfirmarBilheteParameter.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public class ConfirmarBilheteViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        public ICommand LerMaisCommand { get; }
        public ICommand FinalizarLeituraCommand { get; }
        public string CodigoBilhete { get; private set; }
        public ConfirmarBilheteViewModel(INavigationService navigationService) : base(string.Empty)
        {
            _navigationService = navigationService;
            LerMaisCommand = new Command(async () => await ExecuteLerMaisCommand());
            FinalizarLeituraCommand = new Command(async () => await ExecuteFinalizarLeituraCommand());
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Any other navigation data leaves CodigoBilhete unchanged, which is null on a fresh
            // instance.
            if(navigationData is ConfirmarBilheteParameter param)
            {
                CodigoBilhete = param.CodigoBilhete;
                // The private setter of this auto-property raises nothing itself, so bindings are
                // notified here.
                RaisePropertyChanged(nameof(CodigoBilhete));
            }
            
            await base.InitializeAsync(navigationData);
        }

        private async Task ExecuteLerMaisCommand()
        {
            await _navigationService.CloseModalAsync();
        }

        private async Task ExecuteFinalizarLeituraCommand()
        {
            await _navigationService.CloseModalAsync();
            await _navigationService.NavigateBackAsync();
        }
    }
}
