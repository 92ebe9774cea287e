/*
 * Stores the descriptive part of a chat in a Realm database, keyed by a nullable long Id, with a
 * Descricao string and a Notificar flag. Each property reads and writes the Realm row when managed
 * and its private field otherwise. Chat's CopyToRealm adds a ChatInfo to the Realm before linking
 * it. This type's own helper then copies Descricao and Notificar into the row.
 */
using System.Reflection;
using Realms;

namespace Dalnolia.Mobile.Chat
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(ChatInfo.RealmHelper))]
    public class ChatInfo : RealmObject, IChatInfo, IReflectableType
    {
        /// <summary>
        /// Nullable key, so an instance can be added with no Id set; the helper then reports null
        /// as its primary key value.
        /// </summary>
        long? id;

        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public long? Id
        {
            get
            {
                if (IsManaged)
                    return GetNullableRealmIntegerValue<long>("Id");
                return id;
            }
            set
            {
                if (IsManaged)
                    SetNullableRealmIntegerValueUnique<long>("Id", value);
                else
                {
                    id = value;
                    RaisePropertyChanged("Id");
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

        bool notificar = false;

        [Preserve]
        [WovenProperty]
        public bool Notificar
        {
            get
            {
                if (IsManaged)
                    return GetBooleanValue("Notificar");
                return notificar;
            }
            set
            {
                if (IsManaged)
                    SetBooleanValue("Notificar", value);
                else
                {
                    notificar = value;
                    RaisePropertyChanged("Notificar");
                }
            }
        }

        [Preserve]
        public ChatInfo()
        {
        }

        [Preserve]
        public TypeInfo GetTypeInfo()
        {
            return TypeInfoHelper.GetInfo<ChatInfo>();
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
                return new ChatInfo();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var me = (ChatInfo)instance;
                if (!skipDefaults || me.descricao != null)
                    me.Descricao = me.descricao;
                if (!skipDefaults || me.notificar != false)
                    me.Notificar = me.notificar;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var me = (ChatInfo)instance;
                value = me.Id;
                return true;
            }
        }
    }
}
