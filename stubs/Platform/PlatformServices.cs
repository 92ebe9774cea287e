// Stand-ins for the Android platform services (permissions, app version, user interaction, immediate sync,
// broadcasts and intents to the navigation app): on this machine they act in process and show as text.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Plugin;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Platform.Host
{
    /// <summary>Every message the platform showed (loading, toast, broadcast, intent), in order.</summary>
    public static class Shown
    {
        public static ConcurrentQueue<string> Messages { get; } = new ConcurrentQueue<string>();

        public static bool Loading { get; internal set; }

        internal static void Add(string message) => Messages.Enqueue(message);
    }

    public class PermissionsService : IPermissionsService
    {
        public Task<bool> AllPermissionsGranted() => Task.FromResult(true);
    }

    public class VersionAppService : IVersionAppService
    {
        public string VersionName => typeof(VersionAppService).Assembly.GetName().Version.ToString(3);
    }

    public class UserInteractionService : IUserInteractionService
    {
        public Task OpenLoadingAsync(string message)
        {
            Shown.Loading = true;
            Shown.Add($"[loading] {message}");
            return Task.CompletedTask;
        }

        public Task CloseLoadingAsync()
        {
            Shown.Loading = false;
            return Task.CompletedTask;
        }

        public Task ShowToastAsync(string message)
        {
            Shown.Add($"[toast] {message}");
            return Task.CompletedTask;
        }

        /// <summary>A choice list: whether one was chosen, its index and its text.</summary>
        public async Task<Tuple<bool, int, string>> AlertAsync(string title, string[] items)
        {
            var page = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            var chosen = await Device.InvokeOnMainThreadAsync(() => page.DisplayActionSheet(title, "Cancelar", null, items));
            var index = Array.IndexOf(items, chosen);
            return Tuple.Create(index >= 0, index, index >= 0 ? chosen : null);
        }
    }

    /// <summary>
    ///     Runs at once the sync that matches a request, as the Android head starts its sync service: when the
    ///     device is connected, one run of a sync at a time, a failure written to the log.
    /// </summary>
    public class RequestSyncService : IRequestSyncService
    {
        private static readonly ConcurrentDictionary<RequestSyncType, Func<ISyncService>> Syncs =
            new ConcurrentDictionary<RequestSyncType, Func<ISyncService>>();
        private static readonly ConcurrentDictionary<Type, SemaphoreSlim> Running =
            new ConcurrentDictionary<Type, SemaphoreSlim>();

        /// <summary>Which sync a request runs; the start program maps each module's own.</summary>
        public static void Map(RequestSyncType type, Func<ISyncService> sync) => Syncs[type] = sync;

        public void ExecuteNow(RequestSyncType type)
        {
            if (Syncs.TryGetValue(type, out var sync))
                Task.Run(() => RunAsync(sync));
        }

        private static async Task RunAsync(Func<ISyncService> sync)
        {
            try
            {
                if (!IoCContainer.Instance.Resolve<IConnectivityService>().IsConnected)
                    return;

                var service = sync();
                var running = Running.GetOrAdd(service.GetType(), _ => new SemaphoreSlim(1));
                await running.WaitAsync();
                try
                {
                    await service.ExecuteAsync();
                }
                finally
                {
                    running.Release();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[sync] {e.Message}");
            }
        }
    }

    public class BroadcastSenderService : IBroadcastSenderService
    {
        public void SendInicioColetaBroadcast() => Shown.Add($"[broadcast] {NavegadorEvents.INICIO_COLETA}");

        public void SendFimColetaBroadcast() => Shown.Add($"[broadcast] {NavegadorEvents.FIM_COLETA}");

        public void SendFimSessaoAssistente() => Shown.Add($"[broadcast] {NavegadorEvents.FIM_SESSAO_ASSISTENTE}");
    }

    public class ThirdPartyAppService : IThirdPartyAppService
    {
        public Task OpenAppNavegador(string packageName)
        {
            Shown.Add($"[open app] {packageName}");
            return Task.CompletedTask;
        }
    }
}
