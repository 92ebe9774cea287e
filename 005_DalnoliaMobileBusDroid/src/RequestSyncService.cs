using System;
using Android.App;
using Android.Content;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// Starts the sync service of the request once, without the "restart" extra, so the alarm chains
    /// stay as they are. Chat messages and alerts go with the chat sync, ANTT logs with the Monitriip
    /// sync; this app has no apontamento sync, so SendApontamentosRequest starts nothing.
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
            }
        }

        private static void Start(Type service)
        {
            Application.Context.StartService(new Intent(Application.Context, service));
        }
    }
}
