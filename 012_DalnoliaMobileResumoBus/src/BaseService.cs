using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Shared;
using Realms;
using System;
using System.Net.Http;
using System.Web;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public abstract class BaseService
    {
        protected readonly IApiRestfull Api;

        private const ulong SchemaVersion = 1;

        protected readonly object __lockObj = new object();

        /// <summary>
        /// Leaves Api null; only subclasses that use the database alone should call this.
        /// </summary>
        protected BaseService()
        {
        }

        protected BaseService(string urlBase)
        {
            // Any address containing "http", including "https", is kept as given; a null urlBase
            // throws here.
            if (!urlBase.Contains("http"))
            {
                urlBase = "http://" + urlBase;
            }
            Api = Refit.RestService.For<IApiRestfull>(urlBase, new Refit.RefitSettings(new Refit.NewtonsoftJsonContentSerializer()));
        }

        public Realm GetRealmInstance()
        {
            // Every Realm model class or property change needs a higher SchemaVersion, or opening
            // the database fails.
            RealmConfiguration RealmConfig = new RealmConfiguration("resumo.db")
            {
                SchemaVersion = SchemaVersion,
                ObjectClasses = new[] { typeof(Desvio), typeof(Enlace), typeof(FCV), typeof(Itinerario), typeof(Linha), typeof(PercentualPrevisao), typeof(PontoDesvio), typeof(PontoOnibus), typeof(PrevisaoItinerario), typeof(Terminal) }
            };

            return Realm.GetInstance(RealmConfig);
        }
    }
}
