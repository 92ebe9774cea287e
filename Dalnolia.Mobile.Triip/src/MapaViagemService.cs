/*
 * Clears locally stored trip tickets. While holding __lockObj, it removes every Embarque and then
 * every Bilhete inside one Realm write transaction, and the commit saves both removals together.
 */
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Base;
using Realms;
using Realms.Weaving;

namespace Dalnolia.Mobile.Triip
{
    public class MapaViagemService : BaseService, IMapaViagemService
    {
        public void LimparBilhetesViagem()
        {
            lock (__lockObj)
            {
                using (Realm realm = GetRealmInstance())
                {
                    using (Transaction tran = realm.BeginWrite())
                    {
                        realm.RemoveAll<Embarque>();
                        realm.RemoveAll<Bilhete>();
                        tran.Commit();
                    }
                }
            }
        }
    }
}
