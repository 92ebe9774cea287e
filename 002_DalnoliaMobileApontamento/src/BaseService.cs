using Realms;
using Refit;
using System;

namespace Dalnolia.Mobile.Apontamento
{
    public abstract class BaseService 
    {
        protected readonly IApiRestfull Api;
        private const ulong SchemaVersion = 2;

        protected BaseService()
        {
        }

        protected BaseService(string urlBase)
        {
            if (!urlBase.Contains("http"))
            {
                urlBase = $"http://{urlBase}";
            }

            this.Api = RestService.For<IApiRestfull>(urlBase, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        /// <summary>
        /// Each call opens a Realm on "apontamento.db"; SchemaVersion must rise whenever a stored
        /// class changes shape.
        /// </summary>
        public Realm GetRealmInstance()
        {
            var configuration = new RealmConfiguration("apontamento.db")
            {
                SchemaVersion = SchemaVersion
            };

            return Realm.GetInstance(configuration);
        }
    }
}
