/*
 * Runs the first-run download sequence: it checks that the server answers, loads the server
 * configuration, loads the macro tree when required, registers the push token, and then marks the
 * download done and opens the driver screen. Each step has a ConfDownloadWrapper whose ConfState
 * moves from Pending or Failed to Executing and then to Success or Failed. A step that is not
 * Pending or Failed is skipped, so a rerun resumes at the first unfinished step. Redirect
 * navigates only once all four wrappers report Complete.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Also registers itself as IDownloadConfigService through the message sent at the end of the
    /// constructor.
    /// </summary>
    public class ConfigInicialViewModel : BaseViewModel, IDownloadConfigService
    {
        private readonly IConfiguracaoService _configuracaoService;
        private readonly INavigationService _navigationService;
        private readonly ISessionService _sessionService;
        private readonly IDownloadApontamentoSharedService _apontamentoSharedService;
        private readonly IDialogService _dialogService;
        private readonly IOpAssistTypeService _opAssistTypeService;
        /// <summary>
        /// Decides whether a failed step shows an alert. It is true only while the server
        /// configuration loads, so a failed macro or token step only sets HasError.
        /// </summary>
        private bool _showError;
        /// <summary>
        /// Set by any failed SetLoadingAsync step and cleared at the start of every ExecuteSync
        /// run.
        /// </summary>
        private bool _hasError;
        public ICommand TentarNovamenteCommand { get; }

        private ConfDownloadWrapper _serverConnection;
        private ConfDownloadWrapper _serverConf;
        private ConfDownloadWrapper _macroServer;
        private ConfDownloadWrapper _fcmRegistration;

        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        public ConfDownloadWrapper ServerConnection
        {
            get { return _serverConnection; }
            protected set
            {
                SetProperty(ref _serverConnection, value);
            }
        }
        public ConfDownloadWrapper ServerConf
        {
            get { return _serverConf; }
            protected set
            {
                SetProperty(ref _serverConf, value);
            }
        }
        public ConfDownloadWrapper MacroServer
        {
            get { return _macroServer; }
            protected set
            {
                SetProperty(ref _macroServer, value);
            }
        }
        public ConfDownloadWrapper FcmRegistration
        {
            get { return _fcmRegistration; }
            protected set
            {
                SetProperty(ref _fcmRegistration, value);
            }
        }

        public ConfigInicialViewModel(IConfiguracaoService configuracaoService, INavigationService navigationService, ISessionService sessionService, IDownloadApontamentoSharedService apontamentoSharedService, IDialogService dialogService, IOpAssistTypeService opAssistTypeService) : base(ConfiguracaoResource.CfgDownloadScreenLabel)
        {
            _configuracaoService = configuracaoService;
            _navigationService = navigationService;
            _sessionService = sessionService;
            _apontamentoSharedService = apontamentoSharedService;
            _dialogService = dialogService;
            _opAssistTypeService = opAssistTypeService;

            ServerConnection = new ConfDownloadWrapper(ConfiguracaoResource.CfgDownloadScreenServerConnection);
            ServerConf = new ConfDownloadWrapper(ConfiguracaoResource.CfgDownloadScreenApplications);
            MacroServer = new ConfDownloadWrapper(ConfiguracaoResource.CfgDownloadScreenApontamentos);
            FcmRegistration = new ConfDownloadWrapper(ConfiguracaoResource.CfgDownloadScreenTokenGoogle);

            TentarNovamenteCommand = new Command(async () => await ExecuteTentarNovamenteCommand());

            // Fires when the push service finishes. Registration runs again only if
            // FcmRegistration is still Pending or Failed, because SetLoadingAsync skips it
            // otherwise. The hasToken value is not read.
            MessagingCenter.Subscribe<IFcmService, bool>(this, "IFcmService", (sender, hasToken) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    //Quando terminar o registrar o token, tento de novo o registro 
                    //porque a net pode ter caido e gerado uma excecao
                    await FcmRegistrationLoad();
                    await Redirect();
                });
            });

            // After the IP and port are confirmed, the attempt counter is reset so the server
            // check gets a full new series of attempts. Then the whole sequence runs again.
            MessagingCenter.Subscribe<CheckIpPortaViewModel>(this, "message_ip_porta_Confirm", async (sender) =>
            {
                await _navigationService.CloseModalAsync();
                countServerCommunication = 0;
                await ExecuteSync();
            });
            MessagingCenter.Send<IDownloadConfigService>(this, "IDownloadConfigService");
        }

        private async Task ExecuteTentarNovamenteCommand()
        {
            await ExecuteSync();
        }

        public override async Task InitializeAsync()
        {
            await Task.Delay(250);
            await ExecuteSync();
        }

        /// <summary>
        /// Counts server check attempts across the recursive calls. Only the IP and port
        /// confirmation resets it; the retry command does not. For example, from 0 the attempts
        /// raise it to 1, 2 and 3, and each of these retries. The fourth failure makes it 4, which
        /// opens the IP and port screen. After that, a retry gets a single attempt before the
        /// screen opens again.
        /// </summary>
        private int countServerCommunication;
        
        /// <summary>
        /// The steps run in a fixed order and the method returns at the first one that fails. A
        /// later call reruns only the steps left Pending or Failed.
        /// </summary>
        private async Task ExecuteSync()
        {
            HasError = false;
            _showError = false;

            if (!await CheckServerCommunicationAsync())
            {
                return;
            }

            _showError = true;
            if (!await SetLoadingAsync(ServerConf, async () => await _configuracaoService.LoadConfiguracoesFromServer()))
            {
                return;
            }

            _showError = false;
            // When no macro download is required, the step is marked Success without loading, so
            // Redirect can still proceed.
            if (_configuracaoService.EfetuarDownloadMacro())
            {
                if (!await SetLoadingAsync(MacroServer, async () => await _apontamentoSharedService.LoadArvoreFromServerAsync()))
                {
                    return;
                }
            }
            else
            {
                MacroServer.ConfState = ConfDownloadState.Success;
            }


            // With OpAssist off, the token step is marked Success, so the Pending or Failed check
            // below skips registration.
            if (_opAssistTypeService.OpAssistType == OpAssistType.OpAssistOff)
            {
                FcmRegistration.ConfState = ConfDownloadState.Success;
            }

            if (FcmRegistration.ConfState == ConfDownloadState.Pending || FcmRegistration.ConfState == ConfDownloadState.Failed)
            {
                await FcmRegistrationLoad();
            }

            await Redirect();
        }

        /// <summary>
        /// Runs only when the connection step is Pending or Failed. Otherwise it returns
        /// ServerConnection.Complete without contacting the server. Each attempt waits 3 seconds
        /// first.
        /// </summary>
        private async Task<bool> CheckServerCommunicationAsync()
        {
            if (ServerConnection.ConfState == ConfDownloadState.Pending || ServerConnection.ConfState == ConfDownloadState.Failed)
            {
                ServerConnection.ConfState = ConfDownloadState.Executing;
                await Task.Delay(3000);
                countServerCommunication++;
            
                var result = await _configuracaoService.CheckServerCommunicationAsync().WithBusyIndicator(this);

                // A null Data is handled as a failure, the same way as an "erro" reply.
                if (result.Data == null)
                {
                    if (countServerCommunication <= 3)
                    {
                        // The state is set to Failed before recursing so the recursive call passes
                        // the Pending or Failed guard and tries again.
                        ServerConnection.ConfState = ConfDownloadState.Failed;
                        return await CheckServerCommunicationAsync();
                    }
                    
                    ServerConnection.ConfState = ConfDownloadState.Failed;
                    await _navigationService.NavigateAndClearBackStackAsync<CheckIpPortaViewModel>( new CheckIpPortaParameter(true));
                    return false;
                }

                // One entry answering "erro" fails the whole check. Success is set only when no
                // entry does.
                foreach (var statusServerResult in result.Data)
                {
                    if (statusServerResult.Resposta.Equals("erro"))
                    {
                        if (countServerCommunication <= 3)
                        {
                            ServerConnection.ConfState = ConfDownloadState.Failed;
                            return await CheckServerCommunicationAsync();
                        }
                        
                        ServerConnection.ConfState = ConfDownloadState.Failed;
                        await _navigationService.NavigateAndClearBackStackAsync<CheckIpPortaViewModel>( new CheckIpPortaParameter(true));
                        return false;
                    }
                }

                ServerConnection.ConfState = ConfDownloadState.Success;
                return true;
            }
            
            return ServerConnection.Complete;
        }

        /// <summary>
        /// Does nothing unless every step is Complete, so calling it early, as the push message
        /// handler may, is harmless.
        /// </summary>
        private async Task Redirect()
        {
            if (ServerConnection.Complete && ServerConf.Complete && MacroServer.Complete && FcmRegistration.Complete)
            {
                // The download is recorded as complete before the back stack is cleared and the
                // driver screen opens.
                _sessionService.SetDownloadComplete();
                await _navigationService.NavigateAndClearBackStackAsync<MotoristaViewModel>();
            }
        }

        private async Task FcmRegistrationLoad()
        {
            await SetLoadingAsync(FcmRegistration, async () => await _configuracaoService.RegisterTokenPushOnServer());
        }

        /// <summary>
        /// Runs the loader p only when conf is Failed or Pending. The returned result must expose
        /// Success and Message. For a step in any other state, such as Executing or Success, it
        /// returns conf.Complete without running p again.
        /// </summary>
        private async Task<bool> SetLoadingAsync(ConfDownloadWrapper conf, Func<Task> p)
        {
            if (conf.ConfState == ConfDownloadState.Failed || conf.ConfState == ConfDownloadState.Pending)
            {
                conf.ConfState = ConfDownloadState.Executing;

                var result = await p().WithBusyIndicator(this);

                // The step ends in Success or Failed, never Executing, so a later ExecuteSync or
                // message handler can retry a failed step.
                conf.ConfState = result.Success ? ConfDownloadState.Success : ConfDownloadState.Failed;
                if(!result.Success)
                {
                    HasError = true;
                    if (_showError)
                    {
                        await _dialogService.AlertAsync(ConfiguracaoResource.Atencao, result.Message, ConfiguracaoResource.Voltar);
                    }
                }
                return result.Success;
            }
            return conf.Complete;
        }
    }
}
