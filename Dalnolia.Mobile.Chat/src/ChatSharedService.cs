/*
 * Replaces the locally stored alerts and quick-reply texts with the set downloaded from the
 * server. The download is awaited before the shared lock is taken. The delete and re-insert then
 * happen in one write transaction, so a failed request leaves the old data as it was.
 */
using System.Threading.Tasks;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;
using SharedService = Dalnolia.Mobile.OpAssist.Shared.IDownloadChatSharedService;

namespace Dalnolia.Mobile.Chat
{
    public class ChatSharedService : BaseService, SharedService
    {
        private readonly IOpAssistUserSessionService _userSessionService;

        public ChatSharedService(IOpAssistUserSessionService userSessionService)
            : base(userSessionService.IpPorta)
        {
            _userSessionService = userSessionService;
        }

        public async Task LoadAlertasAsync()
        {
            var dataDownload = await Api.GetAlertasAsync(_userSessionService.AccessToken, _userSessionService.AppType);
            // If an insert throws, the transaction is disposed without Commit and Realm rolls it
            // back, so the two tables are never left half emptied.
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    using (var transaction = realm.BeginWrite())
                    {

                        realm.RemoveAll<Alerta>();
                        realm.RemoveAll<RespostaRapida>();
                        foreach (var alerta in dataDownload.Alertas)
                        {
                            var novoAlerta = alerta.GetAlerta<Alerta>();
                            // Passing true upserts by primary key, so duplicate ids in the
                            // download overwrite each other instead of failing.
                            realm.Add(novoAlerta, true);
                        }

                        foreach (var msg in dataDownload.Mensagens)
                        {
                            var novaMsg = new RespostaRapida()
                            {
                                Descricao = msg.Descricao,
                                Id = msg.Id
                            };
                            realm.Add(novaMsg, true);
                        }

                        transaction.Commit();

                    }

                }
            }
        }
    }
}
