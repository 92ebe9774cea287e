/*
 * Wires the configuration module into the app. It registers the setup view models with the IoC
 * container and binds each service interface to its implementation in this module. It then maps
 * each view model to the page NavigationService shows for it. These registrations are what later
 * resolution and navigation rely on, so Init has to run before any of these view models or
 * services is requested.
 */
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;
using Dalnolia.Mobile.Shared;
using System;

namespace Dalnolia.Mobile.Configuracao
{
    public static class ModuloConfiguracao
    {
        public static void Init()
        {
            // Concrete view model types registered as themselves, so they can be built with their
            // constructor dependencies resolved by the container.
            var types = new Type[]
            {
                typeof(CheckIpPortaViewModel),
                typeof(CnpjEmpresaViewModel),
                typeof(MotoristaViewModel),
                typeof(MainViewModel),
                typeof(OperacaoViewModel),
                typeof(VeiculoViewModel),
                typeof(LerQrCodeViewModel),
                typeof(ConfigInicialViewModel),
                typeof(AtualizacoesViewModel)
            };

            IoCContainer.Instance.RegisterTypes(types);
            // Interface-to-implementation bindings. For example, IUserServerSessionService and
            // IVinculacaoService resolve to the classes below, which take
            // IOpAssistUserSessionService in their constructors.
            IoCContainer.Instance.Register<IMotoristaService, MotoristaService>();
            IoCContainer.Instance.Register<IVeiculoService, VeiculoService>();
            IoCContainer.Instance.Register<IOperacaoService, OperacaoService>();
            IoCContainer.Instance.Register<IConfiguracaoService, ConfiguracaoService>();
            IoCContainer.Instance.Register<IUserServerSessionService, UserServerSessionService>();
            IoCContainer.Instance.Register<IConfiguracaoAppService, ConfiguracaoAppService>();
            IoCContainer.Instance.Register<IConfiguracaoAntt, ConfiguracaoAntt>();
            IoCContainer.Instance.Register<ISessionService, SessionService>();
            IoCContainer.Instance.Register<IVinculacaoService, VinculacaoService>();
            IoCContainer.Instance.Register<IAtualizacoesService, AtualizacoesService>();

            // Each ConfigureMap pairs a view model with the page type that navigation creates for
            // it. A view model without a pair here cannot be navigated to through this map.
            NavigationService.ConfigureMap<ConfigInicialViewModel, ConfigInicialPage>();
            NavigationService.ConfigureMap<MainViewModel, MainPage>();
            NavigationService.ConfigureMap<CheckIpPortaViewModel, CheckIpPortaPage>();
            NavigationService.ConfigureMap<CnpjEmpresaViewModel, CnpjEmpresaPage>();
            NavigationService.ConfigureMap<MotoristaViewModel, MotoristaPage>();
            NavigationService.ConfigureMap<VeiculoViewModel, VeiculoPage>();
            NavigationService.ConfigureMap<OperacaoViewModel, OperacaoPage>();
            NavigationService.ConfigureMap<LerQrCodeViewModel, LerQrCodePage>();
            NavigationService.ConfigureMap<AtualizacoesViewModel, AtualizacoesPage>();
        }
    }
}
