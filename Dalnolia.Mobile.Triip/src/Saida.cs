/*
 * Stores one Saida in Realm: a Dia number, a list of time strings and a link to the owning
 * Programacao, which sees it through its Saidas backlink. Properties use private fields until the
 * object is managed and the Realm store afterwards. When Realm adds the object, CopyToRealm moves
 * the horarios list into the managed list. It also adds the linked Programacao to the same Realm
 * before linking it. Saida has no primary key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Realms;
using Realms.Weaving;

namespace Dalnolia.Mobile.Triip
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(Saida.RealmHelper))]
    public class Saida : RealmObject, ISaida, IReflectableType
    {
        private int dia;
        /// <summary>
        /// Backing list while the object is unmanaged; CopyToRealm sets it to null so Horarios
        /// switches to the managed list.
        /// </summary>
        private IList<string> horarios;
        private Programacao programacao;

        [Preserve, WovenProperty]
        public int Dia
        {
            get { return IsManaged ? (int)GetRealmIntegerValue<int>(nameof(Dia)) : dia; }
            set { if (!IsManaged) { dia = value; RaisePropertyChanged(nameof(Dia)); } else { SetRealmIntegerValue<int>(nameof(Dia), value); } }
        }

        [Preserve, WovenProperty]
        public IList<string> Horarios
        {
            get
            {
                if (horarios == null)
                {
                    horarios = IsManaged ? GetListValue<string>(nameof(Horarios)) : new List<string>();
                }
                return horarios;
            }
        }

        [Preserve, WovenProperty]
        public Programacao Programacao
        {
            get { return IsManaged ? GetObjectValue<Programacao>(nameof(Programacao)) : programacao; }
            set { if (!IsManaged) { programacao = value; RaisePropertyChanged(nameof(Programacao)); } else { SetObjectValue(nameof(Programacao), value); } }
        }

        public void SetHorarios(IEnumerable<string> horarios)
        {
            // Copied before Clear, so passing this same Horarios list, or a query over it, does
            // not end up empty.
            var novos = horarios.ToList();
            this.Horarios.Clear();
            novos.ForEach(h => Horarios.Add(h));
        }

        [Preserve]
        public Saida()
        {
        }

        public TypeInfo GetTypeInfo() => TypeInfoHelper.GetInfo<Saida>();

        private class RealmHelper : IRealmObjectHelper
        {
            public RealmObject CreateInstance() => new Saida();

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var target = (Saida)instance;

                if (!skipDefaults || target.dia != 0) target.Dia = target.dia;
                if (!skipDefaults || target.horarios != null)
                {
                    var value = target.horarios;
                    // Nulling the field makes the Horarios reads below return the managed list.
                    target.horarios = null;

                    // Only a full copy clears the managed list; with skipDefaults, times are
                    // appended.
                    if (!skipDefaults)
                    {
                        target.Horarios.Clear();
                    }

                    if (value != null)
                    {
                        for (var i = 0; i < value.Count; i++)
                        {
                            target.Horarios.Add(value[i]);
                        }
                    }
                }
                // The owning Programacao is added to this Realm with the same update flag before
                // the link is set; a null one still clears the link.
                if (target.programacao != null) target.Realm.Add<Programacao>(target.programacao, update);
                target.Programacao = target.programacao;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                // Saida has no key, so none is reported and the update flag cannot match an
                // existing object.
                value = null;
                return false;
            }

            [Preserve]
            public RealmHelper()
            {
            }
        }
    }
}
