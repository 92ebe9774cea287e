/*
 * Stores a chat in a Realm database, keyed by a string Id, with a numeric TipoChat, a linked
 * ChatInfo object and the Mensagem objects that point back to it. Properties go to the Realm row
 * when the object is managed and to private fields otherwise. Adding a chat runs the nested
 * helper's CopyToRealm. It writes TipoChat, adds the ChatInfo to the same Realm before linking it,
 * and clears the cached message query so that query is rebuilt against the Realm.
 */
using System;
using System.Linq;
using System.Reflection;
using Realms;

namespace Dalnolia.Mobile.Chat
{
    [Preserve(AllMembers = true)]
    [Woven(typeof(Chat.RealmHelper))]
    public class Chat : RealmObject, IChat, IReflectableType
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string as its key, so an unmanaged chat never starts
        /// with an empty Id unless one is assigned.
        /// </summary>
        string id = Guid.NewGuid().ToString();
        [PrimaryKey]
        [Preserve]
        [WovenProperty]
        public string Id
        {
            get
            {
                if (IsManaged)
                    return GetStringValue("Id");
                return id;
            }
            set
            {
                if (IsManaged)
                    SetStringValueUnique("Id", value);
                else
                {
                    id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        int tipoChat;

        [Preserve]
        [WovenProperty]
        public int TipoChat
        {
            get
            {
                if (IsManaged)
                    return GetRealmIntegerValue<int>("TipoChat");
                return tipoChat;
            }
            set
            {
                if (IsManaged)
                    SetRealmIntegerValue<int>("TipoChat", value);
                else
                {
                    tipoChat = value;
                    RaisePropertyChanged("TipoChat");
                }
            }
        }

        ChatInfo info;

        [Preserve]
        [WovenProperty]
        public ChatInfo Info
        {
            get
            {
                if (IsManaged)
                    return GetObjectValue<ChatInfo>("Info");
                return info;
            }
            set
            {
                if (IsManaged)
                    SetObjectValue<ChatInfo>("Info", value);
                else
                {
                    info = value;
                    RaisePropertyChanged("Info");
                }
            }
        }
        /// <summary>
        /// Cached message query; null means it is rebuilt on the next read of Mensagens.
        /// </summary>
        IQueryable<Mensagem> mensagens;
        [Preserve]
        [WovenProperty]
        [Backlink("Chat")]
        public IQueryable<Mensagem> Mensagens
        {
            // Built once and then reused. A managed chat queries the Mensagem objects whose Chat
            // property points to it, and an unmanaged one gets an empty queryable.
            get
            {
                if (mensagens == null)
                {
                    var me = this;
                    if (IsManaged)
                        me.mensagens = GetBacklinks<Mensagem>("Mensagens");
                    else
                        me.mensagens = Enumerable.Empty<Mensagem>().AsQueryable();
                }
                return mensagens;
            }
        }

        [Preserve]
        public Chat()
        {
        }

        [Preserve]
        public TypeInfo GetTypeInfo()
        {
            return TypeInfoHelper.GetInfo<Chat>();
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
                return new Chat();
            }

            [Preserve]
            public void CopyToRealm(RealmObject instance, bool update, bool skipDefaults)
            {
                var me = (Chat)instance;
                if (!skipDefaults || me.tipoChat != default(int))
                    me.TipoChat = me.tipoChat;
                // The linked ChatInfo has to be in the same Realm before it can be assigned, so it
                // is added first and passed the update flag; a null info skips this step.
                if (me.info != null)
                    me.Realm.Add(me.info, update);
                // Unlike TipoChat, Info is written even when skipDefaults is set, so a null info
                // leaves the link empty.
                me.Info = me.info;
                // An empty query cached while the chat was unmanaged would otherwise stay empty
                // after the add.
                me.mensagens = null;
            }

            [Preserve]
            public bool TryGetPrimaryKeyValue(RealmObject instance, out object value)
            {
                var me = (Chat)instance;
                value = me.Id;
                return true;
            }
        }
    }
}
