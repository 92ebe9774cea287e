/*
 * Sets up the Triip module: Init first registers its services and view models with the shared IoC
 * container, then pairs each view model type with the page type that NavigationService should show
 * for it. Services are bound from interface to implementation, while view models are registered by
 * their concrete type. Each of the nineteen view models passed to RegisterTypes also gets a page
 * pairing in ConfigureMap.
 */
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Triip
{
    public static class DalnoliaTriip
    {

        /// <summary>
        /// Registration runs before mapping, so by the time Init returns the container knows every
        /// view model that ConfigureMap pairs with a page.
        /// </summary>
        public static void Init()
        {
            RegisterDependency();
            ConfigureMap();
        }

        private static void RegisterDependency()
        {
            // These two use RegisterSingleton, unlike the Register calls below; SessionService
            // reads all persisted trip state once in its constructor and then works from its
            // fields.
            IoCContainer.Instance.RegisterSingleton<ISessionService, SessionService>();
            IoCContainer.Instance.RegisterSingleton<ILogAnttService, LogAnttService>();

            IoCContainer.Instance.Register<IHorarioProgramadoService, HorarioProgramadoService>();
            IoCContainer.Instance.Register<IDownloadMonitriipSharedService, MonitriipSharedService>();
            IoCContainer.Instance.Register<IDestinoService, DestinoService>();
            IoCContainer.Instance.Register<ITipoViagemService, TipoViagemService>();
            IoCContainer.Instance.Register<ILinhaService, LinhaService>();
            IoCContainer.Instance.Register<IResumoBusService, ResumoBusService>();
            IoCContainer.Instance.Register<IResumoFretamentoService, ResumoFretamentoService>();
            IoCContainer.Instance.Register<IMonitriipSyncService, MonitriipSyncService>();
            IoCContainer.Instance.Register<IMenuService, MenuService>();
            IoCContainer.Instance.Register<IHoraExtraService, HoraExtraService>();
            IoCContainer.Instance.Register<IBilheteService, BilheteService>();
            IoCContainer.Instance.Register<IEmViagemService, EmViagemService>();
            IoCContainer.Instance.Register<IViagemPausadaService, ViagemPausadaService>();
            IoCContainer.Instance.Register<IMotivoParadaService, MotivoParadaService>();
            IoCContainer.Instance.Register<IMapaViagemService, MapaViagemService>();
            // LogAnttService is bound a second time here, under another interface and with
            // Register rather than RegisterSingleton, so this interface and ILogAnttService go
            // through separate registrations.
            IoCContainer.Instance.Register<ILogsANTTMonitriipSharedService, LogAnttService>();

            // View models are registered by concrete type with no interface; a type added to this
            // list also needs a ConfigureMap line if it is to have a page.
            IoCContainer.Instance.RegisterTypes(typeof(HorarioProgramadoViewModel),
                typeof(HorarioExtraViewModel),
                typeof(LinhaViewModel),
                typeof(DestinoViewModel),
                typeof(MainViewModelBus),
                typeof(MainViewModelFretamento),
                typeof(ResumoBusViewModel),
                typeof(ResumoFretamentoViewModel),
                typeof(MenuViewModel),
                typeof(CodigoAutorizacaoViewModel),
                typeof(InicioViagemViewModel),
                typeof(ListaBilhetesViewModel),
                typeof(EmViagemViewModel),
                typeof(ViagemPausadaViewModel),
                typeof(LeituraBilheteViewModel),
                typeof(InserirBilheteViewModel),
                typeof(MotivoParadaViewModel),
                typeof(ConfirmarBilheteViewModel),
                typeof(TipoViagemViewModel));
        }

        /// <summary>
        /// Each call pairs one view model type with one page type; the pairing is keyed by view
        /// model, so several view models may point at the same page.
        /// </summary>
        private static void ConfigureMap()
        {
            NavigationService.ConfigureMap<HorarioProgramadoViewModel, HorarioProgramadoPage>();
            NavigationService.ConfigureMap<HorarioExtraViewModel, HorarioExtraPage>();
            NavigationService.ConfigureMap<LinhaViewModel, LinhaPage>();
            // The bus and fretamento main view models both map to the same MainPage type.
            NavigationService.ConfigureMap<MainViewModelBus, MainPage>();
            NavigationService.ConfigureMap<MainViewModelFretamento, MainPage>();
            NavigationService.ConfigureMap<DestinoViewModel, DestinoPage>();
            NavigationService.ConfigureMap<ResumoBusViewModel, ResumoBusPage>();
            NavigationService.ConfigureMap<ResumoFretamentoViewModel, ResumoFretamentoPage>();
            NavigationService.ConfigureMap<MenuViewModel, MenuPage>();
            NavigationService.ConfigureMap<TipoViagemViewModel, TipoViagemPage>();
            NavigationService.ConfigureMap<CodigoAutorizacaoViewModel, CodigoAutorizacaoPage>();
            NavigationService.ConfigureMap<InicioViagemViewModel, InicioViagemPage>();
            NavigationService.ConfigureMap<ListaBilhetesViewModel, ListaBilhetesPage>();
            NavigationService.ConfigureMap<EmViagemViewModel, EmViagemPage>();
            NavigationService.ConfigureMap<LeituraBilheteViewModel, LeituraBilhetePage>();
            NavigationService.ConfigureMap<ViagemPausadaViewModel, ViagemPausadaPage>();
            NavigationService.ConfigureMap<MotivoParadaViewModel, MotivoParadaPage>();
            NavigationService.ConfigureMap<InserirBilheteViewModel, InserirBilhetePage>();
            NavigationService.ConfigureMap<ConfirmarBilheteViewModel, ConfirmarBilhetePage>();
        }
    }
}
