/*
 * Reads every stored Alerta from a Realm instance while holding a shared lock, and copies each one
 * into an AlertaWrapper.
 */
using Realms;
using System.Collections.Generic;
using System.Linq;

namespace Dalnolia.Mobile.Chat
{
    public class AlertaService : BaseService, IAlertaService
    {
        IEnumerable<AlertaWrapper> IAlertaService.Get()
        {
            lock (__lockObj)
            {
                using (var realm = GetRealmInstance())
                {
                    // ToList builds the copies before the realm is disposed, so callers never hold
                    // live Realm objects.
                    return realm.All<Alerta>().AsEnumerable().Select(s => new AlertaWrapper
                    {
                        Critico = s.Critico,
                        Descricao = s.Descricao,
                        Icone = s.Icone,
                        Id = s.Id
                    }).ToList();
                }
            }
        }
    }
}
