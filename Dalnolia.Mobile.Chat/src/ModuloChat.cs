/*
 * Wires the chat module into the app: Init registers services and view models in the IoC
 * container, then maps view models to pages for navigation.
 */
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Chat
{

    public static class ModuloChat
    {
        public static void Init()
        {
            RegisterDependency();
            ConfigureMap();
        }

        private static void RegisterDependency()
        {
            // SessionService is registered as the only singleton here, so its cached codes are
            // shared; the other services use plain Register.
            IoCContainer.Instance.RegisterSingleton<ISessionService, SessionService>();
            IoCContainer.Instance.Register<IAlertaService, AlertaService>();
            IoCContainer.Instance.Register<IDownloadChatSharedService, ChatSharedService>();
            IoCContainer.Instance.Register<IGrupoService, GrupoService>();
            IoCContainer.Instance.Register<IMensagemService, MensagemService>();
            IoCContainer.Instance.Register<IMensagemSyncService, MensagemSyncService>();

            IoCContainer.Instance.RegisterTypes(
                typeof(AlertaViewModel),
                typeof(MainViewModel),
                typeof(MensagemViewModel),
                typeof(GrupoViewModel)
            );
        }

        private static void ConfigureMap()
        {
            // Only these two view models get a page mapping here.
            NavigationService.ConfigureMap<MensagemViewModel, MensagemPage>();
            NavigationService.ConfigureMap<MainViewModel, MainPage>();
        }
    }
}
