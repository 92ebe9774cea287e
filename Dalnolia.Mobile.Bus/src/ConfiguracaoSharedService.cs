/*
 * Connects the shared operation-assistant configuration contract to this bus app's screens and
 * services. Navigation requests open the driver, vehicle or QR-code reader as modals, or reset the
 * stack to the line screen. Chat checks and AVL-device linking are delegated to
 * IConfiguracaoService, and AVL user registration to ICommunicationService. The class keeps no
 * state beyond the three injected services.
 */
using System.Threading.Tasks;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Triip;

namespace Dalnolia.Mobile.Bus
{
    public class ConfiguracaoSharedService : IConfiguracaoSharedService
    {
        readonly INavigationService _navigationService;
        readonly ICommunicationService _communicationService;
        readonly IConfiguracaoService _configuracaoService;

        public ConfiguracaoSharedService(INavigationService navigationService,
                                         ICommunicationService communicationService,
                                         IConfiguracaoService configuracaoService)
        {
            _navigationService = navigationService;
            _communicationService = communicationService;
            _configuracaoService = configuracaoService;
        }

        /// <summary>
        /// A null or empty matricula opens the driver modal with MotoristaParameter(true). Any
        /// other value is passed on inside a MotoristaApontamentoParameter instead.
        /// </summary>
        public async Task OpenChangeMotorista(string matricula = null)
        {
            if (string.IsNullOrEmpty(matricula))
                await _navigationService.OpenModalAsync<MotoristaViewModel>(new MotoristaParameter(true));
            else
                await _navigationService.OpenModalAsync<MotoristaViewModel>(new MotoristaApontamentoParameter(matricula));
        }
        
        public async Task OpenChangeVeiculo()
        {
            await _navigationService.OpenModalAsync<VeiculoViewModel>(new VeiculoParameter(true));
        }

        public async Task OpenAdicionarLinha()
        {
            // Clears the back stack, so the line screen becomes the root and the previous pages
            // are no longer reachable with back.
            await _navigationService.NavigateAndClearBackStackAsync<LinhaViewModel>();
        }


        public bool PossuiChat()
        {
            return _configuracaoService.PossuiChat();
        }

        public async Task OpenQrcodeReader()
        {
            await _navigationService.OpenModalAsync<LerQrCodeViewModel>();
        }

        public void RegisterAVLUser(string matricula)
        {
            _communicationService.RegisterUser(matricula);
        }

        public bool VincularDeviceAvl(int operacaoId)
        {
            return _configuracaoService.VincularDeviceAvl(operacaoId);
        }

        /// <summary>
        /// Awaits the configuration service, so any exception it raises while linking reaches the
        /// caller.
        /// </summary>
        public async Task EfetuarVinculoDeviceAvl(int operacaoId)
        {
            await _configuracaoService.EfetuarVinculoDeviceAvl(operacaoId);
        }

        /// <summary>
        /// Reports no browser for this app type, whatever the configuration says.
        /// </summary>
        public bool PossuiNavegador()
        {
            return false;
        }

        public async Task MacroFinalizada()
        {
        }
    }
}
