/*
 * Stores a Programacao in Realm: a key, a Sentido number, the months it applies to and a link to
 * its Servico. The Saida objects whose Programacao points here are exposed as a backlink.
 * Properties use private fields while the object is unmanaged and the Realm store once it is
 * managed. When Realm adds the object, RealmHelper.CopyToRealm moves the month list into the
 * managed list, adds the linked Servico to the same Realm and links it, then resets the cached
 * Saidas query.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Realms;
using Realms.Weaving;

namespace Dalnolia.Mobile.Triip
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(Programacao.RealmHelper))]
    public class Programacao : RealmObject, IProgramacao, IReflectableType
    {
        private string codigo;
        private int sentido = 0;
        /// <summary>
        /// Backing list for Meses while the object is unmanaged; CopyToRealm sets it to null so the
        /// getter switches to the managed list.
        /// </summary>
        private IList<int> meses;
        private Servico servico;
        private IQueryable<Saida> saidas;

        [Preserve, WovenProperty]
        [PrimaryKey]
        public string Codigo
        {
            get { return IsManaged ? GetStringValue(nameof(Codigo)) : codigo; }
            set { if (!IsManaged) { codigo = value; RaisePropertyChanged(nameof(Codigo)); } else { SetStringValueUnique(nameof(Codigo), value); } }
        }

        [Preserve, WovenProperty]
        public int Sentido
        {
            get { return IsManaged ? (int)GetRealmIntegerValue<int>(nameof(Sentido)) : sentido; }
            set { if (!IsManaged) { sentido = value; RaisePropertyChanged(nameof(Sentido)); } else { SetRealmIntegerValue<int>(nameof(Sentido), value); } }
        }

        [Preserve, WovenProperty]
        public IList<int> Meses
        {
            get
            {
                if (meses == null)
                {
                    // Built on first read: a plain List while unmanaged, the live Realm list once
                    // managed.
                    meses = IsManaged ? GetListValue<int>(nameof(Meses)) : new List<int>();
                }
                return meses;
            }
        }

        [Preserve, WovenProperty]
        public Servico Servico
        {
            get { return IsManaged ? GetObjectValue<Servico>(nameof(Servico)) : servico; }
            set { if (!IsManaged) { servico = value; RaisePropertyChanged(nameof(Servico)); } else { SetObjectValue(nameof(Servico), value); } }
        }

        [Preserve, WovenProperty, Backlink("Programacao")]
        public IQueryable<Saida> Saidas
        {
            get
            {
                if (saidas == null)
                {
                    saidas = IsManaged ? GetBacklinks<Saida>(nameof(Saidas)) : Enumerable.Empty<Saida>().AsQueryable();
                }
                return saidas;
            }
        }

        /// <summary>
        /// Replaces the months in place because Meses has no setter; on a managed object this needs
        /// a Realm write transaction. For example, calling it with [3, 1] on a list that holds [5]
        /// leaves [3, 1].
        /// </summary>
        public void SetMeses(IEnumerable<int> meses)
        {
            this.Meses.Clear();
            meses.ToList().ForEach(m => Meses.Add(m));
        }

        [Preserve]
        public Programacao()
        {
        }

        public TypeInfo GetTypeInfo() => TypeInfoHelper.GetInfo<Programacao>();

        private class RealmHelper : IRealmObjectHelper
        {
            public RealmObject CreateInstance() => new Programacao();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var target = (Programacao)instance;

                // With skipDefaults, a Sentido of 0 is not written.
                if (!skipDefaults || target.sentido != 0) target.Sentido = target.sentido;
                if (!skipDefaults || target.meses != null)
                {
                    // Takes the unmanaged list and nulls the field, so the Meses reads below reach
                    // the managed list and not this one.
                    var value = target.meses;
                    target.meses = null;

                    // Only a full copy clears the managed list; with skipDefaults, items are
                    // appended to it. Unmanaged months [1, 2, 3] become managed entries 1, 2, 3 in
                    // that order.
                    if (!skipDefaults)
                    {
                        target.Meses.Clear();
                    }

                    if (value != null)
                    {
                        for (var i = 0; i < value.Count; i++)
                        {
                            target.Meses.Add(value[i]);
                        }
                    }
                }
                // The linked Servico is added to this Realm first, with the same update flag, so
                // the link refers to a managed object. A null Servico is still assigned, which
                // clears the link.
                if (target.servico != null) target.Realm.Add<Servico>(target.servico, update);
                target.Servico = target.servico;
                // Drops the empty unmanaged Saidas query so the next read builds the backlink
                // query.
                target.saidas = null;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var target = (Programacao)instance;

                value = target.Codigo;
                // Codigo is the key for every Programacao, so this always succeeds.
                return true;
            }

            [Preserve]
            public RealmHelper()
            {
            }
        }
    }
}
