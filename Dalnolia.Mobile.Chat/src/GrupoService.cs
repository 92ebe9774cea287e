/*
 * Reads group chats from a Realm database into GrupoWrapper lists and clears a group's
 * notification flag. Both methods hold the shared lock object and open a new realm instance for
 * each call.
 */
using Dalnolia.Mobile.Shared;
using Realms;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Dalnolia.Mobile.Chat
{
  public class GrupoService : BaseService, IGrupoService
  {
    public IEnumerable<GrupoWrapper> Get()
    {
      lock (__lockObj)
      {
        using (var realm = GetRealmInstance())
        {
          int tipoGrupo = (int)TipoChat.Grupo;
          // ToList runs the query and copies the fields into wrappers before the realm instance is
          // disposed.
          return realm.All<Chat>().Where(w => w.TipoChat == tipoGrupo)
            .AsEnumerable().Select(s => new GrupoWrapper()
            {
              Descricao = s.Info.Descricao,
              Id = s.Id,
              Notificacao = s.Info.Notificar
            }).ToList();
        }
      }
    }

    public void MarcarLida(string id)
    {
      lock (__lockObj)
      {
        using (var realm = GetRealmInstance())
        {
          using (var transaction = realm.BeginWrite())
          {
            var grupo = realm.Find<Chat>(id);
            // The cleared flag is stored only when the transaction commits.
            grupo.Info.Notificar = false;
            realm.Add(grupo, true);
            transaction.Commit();
          }
        }
      }
    }
  }
}
