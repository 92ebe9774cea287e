/*
 * Sets up the bus mobile application. The constructor loads the XAML, starts App Center analytics
 * and crash reporting, and merges a style dictionary chosen by device idiom. RegisterTypes links
 * each view model to its page, registers the view models and the singleton services in the shared
 * IoC container, and then initializes the feature modules. InitializeAsync resolves the home
 * service from that container to open the last view model, so it depends on those registrations
 * being in place.
 */
using Autofac.Core;
using Dalnolia.Mobile.Apontamento;
using Dalnolia.Mobile.Chat;
using Dalnolia.Mobile.Configuracao;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Resumo.Bus;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using Dalnolia.Mobile.Triip;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalnolia.Mobile.Bus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : DalnoliaSetupApplication
    {
        public static bool isMonitrip
        {
            get;
            set;
        }

        public App(params IModule[] platformSpecificModules) : base(platformSpecificModules)
        {
            // Runs first so the Resources loaded from the XAML already exist when the idiom styles
            // below are merged into them.
            InitializeComponent();
            RegisterAppCenterStart();

            // Only the phone and tablet idioms get a style dictionary; desktop, TV, watch and
            // unknown devices keep just the XAML resources.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    Resources.MergedDictionaries.Add(new CommonStylePhone());
                    break;
                case TargetIdiom.Tablet:
                    Resources.MergedDictionaries.Add(new CommonStyleTablet());
                    break;
            }
        }

        protected override void RegisterTypes()
        {
            // Each map lets NavigationService create the page that belongs to a view model when
            // navigation targets it.
            NavigationService.ConfigureMap<MainViewModel, MainPage>();
            NavigationService.ConfigureMap<HomeViewModel, HomePage>();
            NavigationService.ConfigureMap<ConfigInicialViewModel, ConfigInicialPage>();
            NavigationService.ConfigureMap<BloqueioViewModel, BloqueioPage>();

            IoCContainer.Instance.RegisterTypes(typeof(HomeViewModel), typeof(MainViewModel), typeof(ConfigInicialViewModel), typeof(BloqueioViewModel));

            // As singletons, every resolve of one of these interfaces returns the same service
            // instance for the life of the app.
            IoCContainer.Instance.RegisterSingleton<IHomeService, HomeService>();
            IoCContainer.Instance.RegisterSingleton<IHomeSharedService, HomeSharedService>();
            IoCContainer.Instance.RegisterSingleton<IConfiguracaoService, ConfiguracaoService>();
            IoCContainer.Instance.RegisterSingleton<IOpAssistUserSessionService, OpAssistUserSessionService>();
            IoCContainer.Instance.RegisterSingleton<IAnalyticsService, AnalyticsService>();
            IoCContainer.Instance.RegisterSingleton<IConfiguracaoSharedService, ConfiguracaoSharedService>();
            IoCContainer.Instance.RegisterSingleton<IDownloadApontamentoSharedService, DownloadApontamentoSharedService>();
            IoCContainer.Instance.RegisterSingleton<IDownloadSetorSharedService, DownloadSetorSharedService>();
            IoCContainer.Instance.RegisterSingleton<IOpAssistTypeService, OpAssistTypeService>();
            // The feature modules are initialized only after this app's own view models and
            // services are registered.
            OpAssistShared.Init();
            ModuloConfiguracao.Init();
            SvgImageBootStrap.Init();
            AvlPluginSetup.Init();
            DalnoliaTriip.Init();
            ModuloChat.Init();
            ResumoBus.Init();
            ModuloApontamento.Init();
        }

        protected override async Task InitializeAsync()
        {
            // At startup, the app opens the last view model through the home service singleton
            // registered in RegisterTypes.
            await IoCContainer.Instance.Resolve<IHomeService>().NavigateToLastViewModel();
        }

        private void RegisterAppCenterStart()
        {
            // Enables App Center analytics and crash reporting as soon as the App is constructed.
            AppCenter.Start("android=<APPCENTER_APP_SECRET>;",
                typeof(Analytics), typeof(Crashes));
        }
    }
}
