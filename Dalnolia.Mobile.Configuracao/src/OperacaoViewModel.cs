/*
 * Shows the list of operations and, when one is picked, makes it and its binding code current,
 * binds the device's AVL if needed, then starts a user session and opens the home screen.
 * Selection passes from ExecuteItemClickCommand to VincularDevice. A failed binding step goes to
 * RetryVinculacao, which alerts the user and starts the selection again. The loading overlay
 * opened at selection has to be closed on every exit path, either by RetryVinculacao or by
 * VincularDevice's finally block.
 */
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalnolia.Mobile.Configuracao
{
    public class OperacaoViewModel : BaseListViewModel<OperacaoWrapper>
    {
        private readonly IOperacaoService _operacaoService;
        protected readonly INavigationService _navigationService;
        private readonly IUserServerSessionService _userServerSessionService;
        private readonly IHomeSharedService _homeService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IConfiguracaoService _configuracaoService;
        private readonly IDialogService _dialogService;
        private readonly IConnectivityService _connectivityService;
        private readonly IOpAssistTypeService _opAssistTypeService;
        private readonly IVinculacaoService _vinculacaoService;
        private readonly IOpAssistUserSessionService _userSessionService;

        public OperacaoViewModel(IOperacaoService operacaoService, INavigationService navigationService, IHomeSharedService homeService, IUserServerSessionService userServerSessionService, IUserInteractionService userInteractionService, IConfiguracaoService configuracaoService, IDialogService dialogService, IConnectivityService connectivityService,
            IOpAssistTypeService opAssistTypeService, IVinculacaoService vinculacaoService, IOpAssistUserSessionService userSessionService)
            : base(ConfiguracaoResource.OperacaoTitle)
        {
            _operacaoService = operacaoService;
            _navigationService = navigationService;
            _homeService = homeService;
            _userServerSessionService = userServerSessionService;
            _userInteractionService = userInteractionService;
            _configuracaoService = configuracaoService;
            _dialogService = dialogService;
            _connectivityService = connectivityService;
            _opAssistTypeService = opAssistTypeService;
            _vinculacaoService = vinculacaoService;
            _userSessionService = userSessionService;
        }

        /// <summary>
        /// In Vwc mode, if exactly one binding operation is returned, it is selected at once. That
        /// runs the whole session and home navigation before this list is returned. The list shown
        /// always comes from _operacaoService, not from the binding lookup.
        /// </summary>
        protected async override Task<IEnumerable<OperacaoWrapper>> GetDataAsync()
        {
            if (_opAssistTypeService.OpAssistType == OpAssistType.Vwc)
            {
                var operacoes = await _vinculacaoService.GetOperacoesVinculacao();
                if (operacoes != null && operacoes.Any() && operacoes.Count() == 1)
                    await ExecuteItemClickCommand(operacoes.FirstOrDefault());
            }

            return _operacaoService.Get();
        }

        protected async override Task ExecuteItemClickCommand(OperacaoWrapper item)
        {
            // This overlay stays open through binding and session creation and is closed only by
            // RetryVinculacao or the finally block in VincularDevice.
            await _userInteractionService.OpenLoadingAsync("Criando sessão");
            _operacaoService.SetCurrent(item.Id, item.Cnpj);
            _vinculacaoService.SetCurrentVinculacao(item.CodigoVinculacao);
            await VincularDevice(item);
        }

        private async Task VincularDevice(OperacaoWrapper operacaoWrapper)
        {
            try
            {
                // Binding is attempted only when the configuration asks for it for this operation
                // id and the mode is Vwc. Otherwise control goes straight to session creation.
                if (_configuracaoService.VincularDeviceAvl(operacaoWrapper.Id) &&
                   _opAssistTypeService.OpAssistType == OpAssistType.Vwc)
                {
                    // With no connection the server call is not attempted; the user is alerted and
                    // the selection starts over.
                    if (!_connectivityService.IsConnected)
                    {
                        await RetryVinculacao(operacaoWrapper, ConfiguracaoResource.InternetConnectionError);
                        return;
                    }
                    await _configuracaoService.EfetuarVinculoDeviceAvl(operacaoWrapper.Id);
                }
            }
            catch (Refit.ApiException exception)
            {
                // The server's response body becomes the alert text; any other exception gets a
                // generic server-failure message.
                await RetryVinculacao(operacaoWrapper, exception.Content);
                return;
            }
            catch
            {
                await RetryVinculacao(operacaoWrapper, ConfiguracaoResource.FalhaVinculacaoServidor);
                return;
            }

            try
            {
                // Every session gets a new random GUID key, set before the server session is
                // created.
                _userSessionService.SetKeySessao(Guid.NewGuid().ToString());
                await _userServerSessionService.CreateUserSession();
                await _homeService.OpenHomeOpAssistAsync();
            }
            finally
            {
                // Closes the overlay even if session creation or navigation throws; exceptions
                // from this block are not caught or retried here.
                await _userInteractionService.CloseLoadingAsync();
            }
        }

        /// <summary>
        /// Retries by running ExecuteItemClickCommand again once the alert is dismissed, which
        /// reopens the overlay. Repeated failures keep looping this way until the binding step
        /// succeeds or is no longer required.
        /// </summary>
        private async Task RetryVinculacao(OperacaoWrapper operacaoWrapper, string error)
        {
            await _userInteractionService.CloseLoadingAsync();
            await _dialogService.AlertAsync(Shared.SharedResource.DefaultAttention, error, Shared.SharedResource.DefaultBack);
            await ExecuteItemClickCommand(operacaoWrapper);
        }
    }
}
