/*
 * Stores an alert record in a Realm database, with Id as the primary key, Icone and Descricao as
 * strings and Critico as a flag. Each property reads and writes the Realm row once the object is
 * managed, and its private field otherwise. Only the unmanaged path raises a change notification.
 * When an unmanaged object is added to a Realm, the nested RealmHelper's CopyToRealm pushes the
 * field values into the row through those same setters, and TryGetPrimaryKeyValue hands over Id as
 * the key.
 */
using System.Reflection;
using Realms;

namespace Dalnolia.Mobile.Chat
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(Alerta.RealmHelper))]
    public class Alerta : RealmObject, IAlerta, IReflectableType
    {
        /// <summary>
        /// Holds the key only while unmanaged; once managed, the value comes from the Realm row and
        /// this field is no longer read.
        /// </summary>
        long id;

        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public long Id
        {
            get
            {
                if (IsManaged)
                    return GetRealmIntegerValue<long>("Id");
                return id;
            }
            set
            {
                // Managed writes go through the unique variant of the setter because Id is the
                // primary key.
                if (IsManaged)
                    SetRealmIntegerValueUnique<long>("Id", value);
                else
                {
                    id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        string icone;

        [Preserve]
        [WovenProperty]
        public string Icone
        {
            get
            {
                if (IsManaged)
                    return GetStringValue("Icone");
                return icone;
            }
            set
            {
                if (IsManaged)
                    SetStringValue("Icone", value);
                else
                {
                    icone = value;
                    RaisePropertyChanged("Icone");
                }
            }
        }

        string descricao;

        [Preserve]
        [WovenProperty]
        public string Descricao
        {
            get
            {
                if (IsManaged)
                    return GetStringValue("Descricao");
                return descricao;
            }
            set
            {
                if (IsManaged)
                    SetStringValue("Descricao", value);
                else
                {
                    descricao = value;
                    RaisePropertyChanged("Descricao");
                }
            }
        }

        /// <summary>
        /// Starts false, the same value that CopyToRealm treats as a default to skip.
        /// </summary>
        bool critico = false;

        [Preserve]
        [WovenProperty]
        public bool Critico
        {
            get
            {
                if (IsManaged)
                    return GetBooleanValue("Critico");
                return critico;
            }
            set
            {
                if (IsManaged)
                    SetBooleanValue("Critico", value);
                else
                {
                    critico = value;
                    RaisePropertyChanged("Critico");
                }
            }
        }

        [Preserve]
        public Alerta()
        {
        }

        [Preserve]
        public TypeInfo GetTypeInfo()
        {
            return TypeInfoHelper.GetInfo<Alerta>();
        }

        class RealmHelper : Realms.Weaving.IRealmObjectHelper
        {
            [Preserve]
            public RealmHelper()
            {
            }

            [Preserve]
            public RealmObject CreateInstance()
            {
                return new Alerta();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var me = (Alerta)instance;
                if (!skipDefaults || me.icone != null)
                    me.Icone = me.icone;
                if (!skipDefaults || me.descricao != null)
                    me.Descricao = me.descricao;
                if (!skipDefaults || me.critico != false)
                    me.Critico = me.critico;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var me = (Alerta)instance;
                value = me.Id;
                return true;
            }
        }
    }
}
