/*
 * Sets up the Resumo module. Init first registers the Resumo service, the session service, the
 * sync service and the MainViewModel type in the shared IoC container. It then maps MainViewModel
 * to MainPage through NavigationService.ConfigureMap.
 */
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Resumo.Bus
{
    public static class ResumoBus
    {
        public static void Init()
        {
            RegisterDependency();
            ConfigureMap();
        }

        private static void RegisterDependency()
        {
            IoCContainer.Instance.RegisterSingleton<IResumoService, ResumoService>();
            IoCContainer.Instance.RegisterSingleton<ISessionService, SessionService>();

            IoCContainer.Instance.RegisterSingleton<IResumoSyncService, ResumoBusSharedService>();

            IoCContainer.Instance.RegisterTypes(typeof(MainViewModel));
        }

        private static void ConfigureMap()
        {
            NavigationService.ConfigureMap<MainViewModel, MainPage>();
        }

        
    }
}
