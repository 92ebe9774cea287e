using System;
using Realms;
using Refit;

namespace Dalnolia.Mobile.Chat
{
    public abstract class BaseService
    {
        protected readonly IApiRestfull Api;

        public static Realm GetRealmInstance()
        {
            var configuration = new RealmConfiguration("chat.db");
            configuration.SchemaVersion = SchemaVersion;
            // Every model stored in chat.db must be listed here; a type left out can't be read or
            // written through this realm.
            configuration.ObjectClasses = new Type[] { typeof(Alerta), typeof(Chat), typeof(ChatInfo), typeof(Mensagem),
                typeof(RespostaRapida), typeof(Remetente)};
            return Realm.GetInstance(configuration);
        }

        /// <summary>
        /// Must be raised whenever any listed model's schema changes, or opening the existing
        /// database fails.
        /// </summary>
        private const ulong SchemaVersion = 1;

        protected readonly object __lockObj = new object();

        protected BaseService()
        {
        }

        protected BaseService(string urlBase)
        {
            if (!urlBase.Contains("http"))
                urlBase = "http://" + urlBase;

            Api = RestService.For<IApiRestfull>(urlBase, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }
    }
}
