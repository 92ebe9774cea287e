using Refit;
using Realms;

namespace Dalnolia.Mobile.Configuracao
{
    /// <summary>
    /// Base for services that call the REST API through Refit and open the local Realm database.
    /// </summary>
    public abstract class BaseService
    {
        protected readonly IApiRestfull Api;

        /// <summary>
        /// This constructor leaves Api null, so a subclass using it must not call the API.
        /// </summary>
        protected BaseService() { }

        protected BaseService(string urlBase)
        {
            if (!urlBase.Contains("http"))
                urlBase = $"http://{urlBase}";
            Api = RestService.For<IApiRestfull>(urlBase, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }
        

        /// <summary>
        /// Any change to the object classes below requires raising this schema version.
        /// </summary>
        private const ulong SchemaVersion = 01;
        public Realm GetRealmInstance()
        {
            // Every object stored in configuracao.db must be listed here, or Realm will not open
            // it in this file.
            var realmConfig = new RealmConfiguration("configuracao.db")
            {
                SchemaVersion = SchemaVersion,
                ObjectClasses = new[] {
                    typeof(Motorista), typeof(Veiculo),
                    typeof(Aplicacao), typeof(FlagAplicacao), typeof(AplicacaoDescanso),
                    typeof(ConfiguracaoApp), typeof(TabelaDinamica),
                    typeof(Vinculacao),
                    typeof(Contingencia)
                }
            };

            return Realms.Realm.GetInstance(realmConfig);
        }
    }
}
