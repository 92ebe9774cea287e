/*
 * Reads and writes driver records in the local Realm store, converting between Motorista and
 * MotoristaWrapper while the realm is open.
 */
using System.Linq;
using Dalnolia.Mobile.OpAssist.Shared;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    public class MotoristaService : BaseService, IMotoristaService
    {
        public MotoristaWrapper Get(string matricula)
        {
            using (var realm = this.GetRealmInstance())
            {
                // Returns the first driver whose Matricula matches, or null; the wrapper is built
                // before the realm is disposed.
                var motorista = realm.All<Motorista>().FirstOrDefault(w => w.Matricula == matricula);

                if (motorista == null)
                {
                    return null;
                }

                return motorista.GetMotorista<MotoristaWrapper>();
            }
        }

        public void Update(MotoristaWrapper motorista)
        {
            using (var realm = GetRealmInstance())
            {
                using (var transaction = realm.BeginWrite())
                {
                    // Passing true upserts by the Codigo primary key, so an existing driver with
                    // the same code is replaced.
                    realm.Add(motorista.GetMotorista<Motorista>(), true);
                    transaction.Commit();
                }
            }
        }
    }
}
