/*
 * Picks the first screen of the apontamento module from the status flags and clears the back stack
 * so this routing view model cannot be returned to. A finished macro leads to the concluded
 * screen. A corrupted one leads to a fresh ApontamentoViewModel when the operation has a new
 * macro, and otherwise to the concluded screen marked corrupted. Anything else goes straight to
 * ApontamentoViewModel.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Services;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Apontamento
{
    public class MainViewModel : BaseViewModel
    {
        private readonly IApontamentoStatusService _apontamentoStatusService;

        private readonly INavigationService _navigationService;

        private readonly IApontamentoService _apontamentoService;

        private readonly IOpAssistUserSessionService _userSessionService;

        public MainViewModel(IApontamentoStatusService apontamentoStatusService,
            INavigationService navigationService, 
            IApontamentoService apontamentoService,
            IOpAssistUserSessionService userSessionService)
            : base(Resource.ApontamentosTitle)
        {
            _apontamentoStatusService = apontamentoStatusService;
            _navigationService = navigationService;
            _apontamentoService = apontamentoService;
            _userSessionService = userSessionService;
        }

        public override async Task InitializeAsync()
        {
            // Finished is checked before corrupted, so when both flags are true the concluded
            // screen opens with IsMacroCorrompida false.
            if (_apontamentoStatusService.IsMacroFinalizada)
            {
                await _navigationService
                    .NavigateAndClearBackStackAsync<MacroConcluidaViewModel>(new MacroFinalizadaParameter() { IsMacroCorrompida = false });
            }
            else if (_apontamentoStatusService.IsMacroCorrompida)
            {
                // IdOperacao is a string, and int.Parse throws on null or non-numeric text, so the
                // session must hold a numeric operation id before this runs.
                if (_apontamentoService.HasNovaMacroParaOperacao(int.Parse(_userSessionService.IdOperacao)))
                {
                    await _navigationService.NavigateAndClearBackStackAsync<ApontamentoViewModel>();
                }
                else
                {
                    await _navigationService
                        .NavigateAndClearBackStackAsync<MacroConcluidaViewModel>(new MacroFinalizadaParameter() { IsMacroCorrompida = true });
                }
            }
            else
            {
                await _navigationService.NavigateAndClearBackStackAsync<ApontamentoViewModel>();
            }
        }
    }
}
