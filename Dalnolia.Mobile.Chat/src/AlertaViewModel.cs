/*
 * Shows the stored alerts as a list. Tapping one saves its description as a message, starts an
 * immediate sync of device communications and broadcasts EnvioAlertaMessage.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Chat
{
    public class AlertaViewModel : Dalnolia.Mobile.Base.BaseListViewModel<AlertaWrapper>
    {


        /// <summary>
        /// MessagingCenter key sent after an alert is saved. Subscribers must register with
        /// AlertaViewModel as the sender type to receive it.
        /// </summary>
        public const string EnvioAlertaMessage = "envio_alerta_message";
        private readonly IAlertaService _alertaService;
        private readonly IMensagemService _mensagemService;
        private readonly IRequestSyncService _requestSyncService;
        public AlertaViewModel(IAlertaService alertaService
            , IMensagemService mensagemService
            , IOpAssistUserSessionService opAssistUserSessionService
            , IRequestSyncService requestSyncService) : base(Resource.AlertaTitle)
        {
            _alertaService = alertaService;
            _mensagemService = mensagemService;
            _requestSyncService = requestSyncService;
        }

        protected override async Task ExecuteItemClickCommand(AlertaWrapper item)
        {
            // A null chat id (the individual chat) and the alert's icon are how an alert is stored
            // as a message.
            _mensagemService.SaveMensagem(item.Descricao, chatId: null, icone: item.Icone);
            // Called after SaveMensagem, so the requested sync comes after the new message is
            // stored.
            _requestSyncService.ExecuteNow(RequestSyncType.DispositivoComunicacoes);
            
            MessagingCenter.Send<AlertaViewModel>(this, EnvioAlertaMessage);
        }

        /// <summary>
        /// Nothing is awaited here; the list is read synchronously through the service's locked
        /// Realm query.
        /// </summary>
        protected override async Task<IEnumerable<AlertaWrapper>> GetDataAsync()
        {
            return _alertaService.Get();           
        }
    }

}
