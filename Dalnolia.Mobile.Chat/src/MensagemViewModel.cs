/*
 * Drives the conversation screen for one chat: it loads the chat's messages through
 * IMensagemService, lets the user pick a quick reply or type text, and sends it. Sending only
 * stores the message locally and asks the sync service to run now, then reloads the list. The list
 * also reloads whenever the sync service or the alert screen announce changes through
 * MessagingCenter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Dalnolia.Mobile.Base;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
    public class MensagemViewModel : BaseListViewModel<MensagemWrapper>, IUpdateMensagem
    {
        private readonly IMensagemService _mensagemService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IRequestSyncService _requestSyncService;

        private readonly IEnumerable<string> _respostasRapidas;
        private string _grupoId;

        public MensagemViewModel(
            IMensagemService mensagemService,
            IUserInteractionService userInteractionService,
            IRequestSyncService requestSyncService) : base(Resource.MensagemTitle)
        {
            _mensagemService = mensagemService;
            _userInteractionService = userInteractionService;
            _requestSyncService = requestSyncService;

            RespostaRapidaClickCommand = new Command(async () => await ExecuteRespostaRapidaClickCommand());
            EnviarClickCommand = new Command(async () => await ExecuteEnviarClickCommand());
            
            // Quick replies are read once here, so an alert download made later is not seen by
            // this instance.
            _respostasRapidas = _mensagemService.GetRespostas();
            
            MessagingCenter.Subscribe<IUpdateMensagem>(this, nameof(IUpdateMensagem), 
                sender =>
                {
                    // Each announcement schedules a refresh on the main thread.
                    Device.BeginInvokeOnMainThread(async () => await RefreshDataAsync());
                });
            
            MessagingCenter.Subscribe<AlertaViewModel>(this, "envio_alerta_message", 
                sender =>
                {
                    Device.BeginInvokeOnMainThread(async () => await RefreshDataAsync());
                });
        }
        
        /// <summary>
        /// The finalizer drops both subscriptions once the instance is collected.
        /// </summary>
        ~MensagemViewModel()
        {
            MessagingCenter.Unsubscribe<IUpdateMensagem>(this, nameof(IUpdateMensagem));
            MessagingCenter.Unsubscribe<AlertaViewModel>(this, "envio_alerta_message");
        }

        public ICommand RespostaRapidaClickCommand { get; }
        public ICommand EnviarClickCommand { get; }
        public System.Action OnItemsLoaded { get; set; }

        private string _mensagem;
        public string Mensagem
        {
            get => _mensagem;
            set => SetProperty(ref _mensagem, value);
        }

        public override async Task InitializeAsync(object navigationData)
        {
            // Without MensagemParameters, _grupoId stays null and the individual chat is shown.
            if (navigationData is MensagemParameters parameters)
            {
                Title = parameters.Descricao;
                _grupoId = parameters.GrupoId;
            }

            await base.InitializeAsync();
        }

        protected override async Task<IEnumerable<MensagemWrapper>> GetDataAsync()
        {
            // Synchronous call; as a side effect it marks the chat as read.
            return _mensagemService.Get(_grupoId);
        }

        private async Task ExecuteRespostaRapidaClickCommand()
        {
            // When Item1 reports a choice, the chosen text in Item3 fills the input box for the
            // user to send; nothing is sent here.
            var alert = await _userInteractionService.AlertAsync(title: "", items: _respostasRapidas.ToArray());

            if (alert.Item1)
                this.Mensagem = alert.Item3;
        }

        private async Task ExecuteEnviarClickCommand()
        {
            // Empty or null text is ignored.
            if (string.IsNullOrEmpty(Mensagem))
                return;

            _mensagemService.SaveMensagem(Mensagem, _grupoId);
            // An immediate chat sync is requested right after the local save, so the pending
            // message goes out on that run.
            _requestSyncService.ExecuteNow(RequestSyncType.Chat);
            Mensagem = string.Empty;

            await RefreshDataAsync();
        }

        protected override async Task OnDataLoadedAsync()
        {
            await base.OnDataLoadedAsync();

            // OnItemsLoaded runs after each load, once the base class has finished its own
            // handling.
            OnItemsLoaded?.Invoke();
        }
    }
}
