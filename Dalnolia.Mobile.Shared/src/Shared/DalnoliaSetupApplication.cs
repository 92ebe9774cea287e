using System.Threading.Tasks;
using Autofac.Core;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Shared
{
    /// <summary>
    ///     Base of the App: takes the platform's modules into the container, registers the framework's
    ///     services and the app's types, and opens the first screen when the platform starts the app.
    /// </summary>
    public abstract class DalnoliaSetupApplication : Application
    {
        protected DalnoliaSetupApplication(params IModule[] platformSpecificModules)
        {
            foreach (var module in platformSpecificModules)
                IoCContainer.Instance.RegisterModule(module);

            IoCContainer.Instance.RegisterSingleton<INavigationService, NavigationService>();
            IoCContainer.Instance.RegisterSingleton<IDialogService, DialogService>();

            RegisterTypes();
        }

        protected abstract void RegisterTypes();

        protected virtual Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        protected override async void OnStart()
        {
            base.OnStart();
            await InitializeAsync();
        }
    }
}
