/*
 * Backs the settings screen that shows the server address, company CNPJ, app version, driver,
 * vehicle and current assignment, and offers one command that wipes the session. The displayed
 * values are read once in the constructor from the session services. Clearing data is refused
 * while a macro is running. Otherwise it asks for confirmation, runs the local and server shutdown
 * steps, and then restarts navigation at the driver screen with an empty back stack.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Dalnolia.Mobile.Apontamento;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.Extensions;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Configuracao
{
    public class AtualizacoesViewModel : BaseViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IOpAssistUserSessionService _opAssistUserSessionService;
        private readonly IAtualizacoesService _atualizacoesService;
        private readonly IDialogService _dialogService;
        private readonly ISessionService _userSessionService;
        private readonly IUserServerSessionService _userServerSessionService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IBroadcastSenderService _broadcastSenderService;
        private readonly IApontamentoStatusService _apontamentoStatusService;
        private readonly IMensagemService _mensagemService;

        public ICommand LimparDadosCommand { get; }

        private string _ipPorta = string.Empty;
        public string IpPortaAtualizacao
        {
            get => _ipPorta;
            set => SetProperty(ref _ipPorta, value);
        }

        private string _cnpj = string.Empty;
        public string CnpjAtualizacao
        {
            get => _cnpj;
            set => SetProperty(ref _cnpj, value);
        }

        private string _version = string.Empty;
        public string VersionAtualizacao
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }

        private string _veiculo = string.Empty;

        public string VeiculoAtualizacao
        {
            get => _veiculo;
            set => SetProperty(ref _veiculo, value);
        }

        private string _motorista = string.Empty;
        public string MotoristaAtualizacao
        {
            get => _motorista;
            set => SetProperty(ref _motorista, value);
        }

        private string _operacao = string.Empty;
        public string OperacaoAtualizacao
        {
            get => _operacao;
            set => SetProperty(ref _operacao, value);
        }

        private string _coletores = string.Empty;
        public string ColetoresAtualizacao
        {
            get => _coletores;
            set => SetProperty(ref _coletores, value);
        }

        private string _setor = string.Empty;

        public string SetorAtualizacao
        {
            get => _setor;
            set => SetProperty(ref _setor, value);
        }


        public AtualizacoesViewModel(INavigationService navigationService,
                                     IAtualizacoesService atualizacoesService,
                                     IDialogService dialogService,
                                     ISessionService userSessionService,
                                     IUserInteractionService userInteractionService,
                                     IUserServerSessionService userServerSessionService,
                                     IBroadcastSenderService broadCastSenderService,
                                     IOpAssistUserSessionService opAssistUserSessionService,
                                     IApontamentoStatusService apontamentoStatusService,
                                     IMensagemService mensagemService) : base("Configurações")
        {
            _navigationService = navigationService;
            _atualizacoesService = atualizacoesService;
            _dialogService = dialogService;
            _userSessionService = userSessionService;
            _userInteractionService = userInteractionService;
            _broadcastSenderService = broadCastSenderService;
            _apontamentoStatusService = apontamentoStatusService;
            _mensagemService = mensagemService;
            _userServerSessionService = userServerSessionService;
            _opAssistUserSessionService = opAssistUserSessionService;

            // Values are copied once at construction, so later changes in the session services are
            // not shown until a new instance is created.
            IpPortaAtualizacao = userSessionService.IpPorta;
            CnpjAtualizacao = userSessionService.CnpjEmpresa;
            VersionAtualizacao = VersionApp.VersionName;
            // Motorista and Veiculo are read without null checks, so the session must already hold
            // both when this screen opens.
            MotoristaAtualizacao = _opAssistUserSessionService.Motorista.Nome;
            VeiculoAtualizacao = _opAssistUserSessionService.Veiculo.Placa;
            // The null-conditional leaves SetorAtualizacao null when there is no current
            // assignment, while operation and collectors get placeholder text below.
            SetorAtualizacao = _opAssistUserSessionService.VinculacaoAtual?.DescricaoSetor;

            if (_opAssistUserSessionService.VinculacaoAtual != null)
            {
                // Collectors are joined with " - ", so a list of "C1" and "C2" shows as "C1 - C2",
                // and an empty list shows an empty string.
                ColetoresAtualizacao = string.Join(" - ", _opAssistUserSessionService.VinculacaoAtual.Coletores);
                OperacaoAtualizacao = _opAssistUserSessionService.VinculacaoAtual.DescricaoOperacao;
            }
            else
            {
                // The chained assignment puts the same placeholder text in both fields when the
                // driver has no assignment.
                OperacaoAtualizacao = ColetoresAtualizacao = "Motorista sem vinculação";
            }

            LimparDadosCommand = new Command(async () => await ExecuteLimparDadosCommand());
        }

        /// <summary>
        /// Despite its name this is a plain helper, not a command; it ends the session locally
        /// first and then on the server.
        /// </summary>
        private async Task EncerrarSessaoCommand()
        {
            // Local teardown runs before any await: it broadcasts the end of the session, resets
            // the annotation status, marks the session ended, clears the stored last view model
            // type, deletes chats and drops the current assignment.
            _broadcastSenderService.SendFimSessaoAssistente();
            _apontamentoStatusService.SessionEnded();
            _userSessionService.SetSessionEnded();
            _atualizacoesService.SessionEnded();
            _mensagemService.RemoveChats();
            _opAssistUserSessionService.RemoveVinculacaoAtual();

            // The loading overlay wraps only the server call: it opens before FinishUserSession
            // and closes after it, and that call also drives this view model's busy indicator.
            await _userInteractionService.OpenLoadingAsync("Finalizando sessão");
            await _userServerSessionService.FinishUserSession().WithBusyIndicator(this);
            await _userInteractionService.CloseLoadingAsync();
        }

        private async Task ExecuteLimparDadosCommand()
        {
            // Ending the session while a macro is still running is refused with an alert, and
            // nothing is cleared.
            if (_apontamentoStatusService.IsMacroEmAndamento)
            {
                await _dialogService.AlertAsync(SharedResource.DefaultAttention, "Falha ao encerrar sessão, finalize a Macro antes de continuar.", SharedResource.DefaultBack);
                return;
            }

            // The two-button alert returns a bool, and only a true result goes on to teardown and
            // navigation.
            if (await _dialogService.AlertAsync("Atenção", $"Esta ação limpará todos os dados do aplicativo", "Continuar", SharedResource.DefaultBack))
            {
                await EncerrarSessaoCommand();
                // Clearing the back stack after teardown stops the user from navigating back into
                // screens of the ended session.
                await _navigationService.NavigateAndClearBackStackAsync<MotoristaViewModel>();
            }
        }
    }
}
