/*
 * Wires the module into the app. It registers the module's services in the IoC container,
 * registers the three view models as types, and maps each view model to its page for navigation.
 * ApontamentoService is registered under two interfaces.
 */
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Services;

namespace Dalnolia.Mobile.Apontamento
{
    public static class ModuloApontamento
    {
        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<IApontamentoStatusService, ApontamentoStatusService>();
            IoCContainer.Instance.Register<IDownloadApontamentoSharedService, ApontamentoService>();
            IoCContainer.Instance.Register<IApontamentoService, ApontamentoService>();
            IoCContainer.Instance.Register<IApontamentoSyncService, ApontamentoSyncService>();
            IoCContainer.Instance.Register<IControleHelper, ControleMacroHelper>();

            IoCContainer.Instance.RegisterTypes(typeof(MainViewModel), typeof(ApontamentoViewModel), typeof(MacroConcluidaViewModel));

            NavigationService.ConfigureMap<MainViewModel, MainPage>();
            NavigationService.ConfigureMap<ApontamentoViewModel, ApontamentoPage>();
            NavigationService.ConfigureMap<MacroConcluidaViewModel, MacroConcluidaPage>();
        }
    }
}
