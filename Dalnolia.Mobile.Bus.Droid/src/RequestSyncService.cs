using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Dalnolia.Mobile.Apontamento;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// Starts the sync service of the request once, without the "restart" extra, so the alarm chains
    /// stay as they are. Chat messages and alerts go with the chat sync, ANTT logs with the Monitriip
    /// sync; the closed activity records are sent at once by the apontamento sync.
    /// </summary>
    public class RequestSyncService : IRequestSyncService
    {
        public void ExecuteNow(RequestSyncType type)
        {
            switch (type)
            {
                case RequestSyncType.Chat:
                case RequestSyncType.DispositivoComunicacoes:
                    Start(typeof(ChatSyncService));
                    break;
                case RequestSyncType.Logs:
                    Start(typeof(MonitriipSyncService));
                    break;
                case RequestSyncType.SendApontamentosRequest:
                    Task.Run(() => IoCContainer.Instance.Resolve<IApontamentoSyncService>().ExecuteAsync());
                    break;
            }
        }

        private static void Start(Type service)
        {
            Application.Context.StartService(new Intent(Application.Context, service));
        }
    }
}
