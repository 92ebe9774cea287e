/*
 * Picks the first screen of the configuration flow and navigates there, clearing the back stack.
 * The default screen depends on whether the AVL is connected. A session that is already partway
 * through setup overrides that default and resumes at the matching step.
 */
using System;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Configuracao
{
    public class MainViewModel : BaseViewModel
    {
        private readonly ISessionService _sessionService;
        private readonly Services.INavigationService _navigationService;
        private readonly OpAssist.Shared.IOpAssistUserSessionService _userSessionService;

        public MainViewModel(
            ISessionService sessionService,
            Services.INavigationService navigationService,
            OpAssist.Shared.IOpAssistUserSessionService userSessionService)
             : base(ConfiguracaoResource.CfgDownloadScreenApplications)
        {
            _sessionService = sessionService;
            _navigationService = navigationService;
            _userSessionService = userSessionService;
        }

        public override async Task InitializeAsync()
        {
            Type viewModel;

            // The default target is ConfigInicialViewModel when the AVL is connected, otherwise
            // CheckIpPortaViewModel.
            if (_userSessionService.AvlConectado)
            {
                viewModel = typeof(ConfigInicialViewModel);
            }
            else
            {
                viewModel = typeof(CheckIpPortaViewModel);
            }

            // Each of the five listed states resumes at its own screen; any other state keeps the
            // default chosen above.
            switch (_sessionService.SessionState)
            {
                case SessionState.CnpjEmpresa:
                    viewModel = typeof(CnpjEmpresaViewModel);
                    break;
                case SessionState.ConfigInicial:
                    viewModel = typeof(ConfigInicialViewModel);
                    break;
                case SessionState.Motorista:
                    viewModel = typeof(MotoristaViewModel);
                    break;
                case SessionState.Veiculo:
                    viewModel = typeof(VeiculoViewModel);
                    break;
                case SessionState.Operacao:
                    viewModel = typeof(OperacaoViewModel);
                    break;
            }

            // Clearing the back stack means the previous screen can't be reached with back; no
            // navigation data is passed.
            await _navigationService.NavigateAndClearBackStackAsync(viewModel, null);
        }
    }
}
