/*
 * Runs the app headless on a desktop. Main chooses and creates a data directory and loads device
 * settings. OnCreate then initialises the device services, the Forms host and the App, maps sync
 * request types to services, and starts two periodic sync timers. It also routes USB and location
 * events to the lock modal and may start an AVL unit. RunScreen then loops: it renders the current
 * page as text, prints queued errors and messages, reads a command and runs it on the Forms
 * thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Dalnolia.Mobile.Bus;
using Dalnolia.Mobile.IoC;
using Dalnolia.Mobile.OpAssist.Shared;
using Dalnolia.Mobile.Platform.Host;
using Dalnolia.Mobile.Plugin;
using Dalnolia.Mobile.Plugin.Host;
using Dalnolia.Mobile.Services;
using Xamarin.Forms;

namespace Dalnolia.Mobile.Host
{
    using FormsHost = Dalnolia.Mobile.Headless.FormsHost;

    /// <summary>
    ///     The start program: does on this machine what MainActivity does on Android, in its order, then shows
    ///     the screen as text and reads the user's commands.
    /// </summary>
    public class Program : IUsbReceiver, ILocationChange
    {
        // Speed above 20 counts as moving; the lock opens after more than 5 s moving and closes after more
        // than 2 s at or below it (as MainActivity does).
        private const int ScanSpeed = 20;
        /// <summary>
        /// True while this class has the lock modal open; it stops the modal from being opened
        /// twice or closed when it was never opened.
        /// </summary>
        private bool _bloqueioAberto;
        /// <summary>
        /// _lastUpdateLock is the last time the speed was at or below ScanSpeed, so now minus it is
        /// the time spent moving; _lastUpdateUnlock is the last time the speed was above it.
        /// </summary>
        private DateTime? _lastUpdateLock, _lastUpdateUnlock;
        /// <summary>
        /// The timers are kept in fields so they stay referenced, because an unreferenced
        /// System.Threading.Timer can be garbage collected.
        /// </summary>
        private Timer _chatAlarm, _monitriipAlarm;
        /// <summary>
        /// Stays null unless the AVL unit is switched on.
        /// </summary>
        private AvlUnit _avl;

        public static async Task Main()
        {
            // DALNOLIA_DATA_DIR takes precedence, otherwise "data" under the working directory is
            // used; writing the variable back lets later readers of it see the same directory.
            var dataDir = Environment.GetEnvironmentVariable("DALNOLIA_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "data");
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("DALNOLIA_DATA_DIR", dataDir);
            // The settings are loaded before OnCreate starts any service.
            DeviceSettings.Current = DeviceSettings.Load();

            var activity = new Program();
            await activity.OnCreate(dataDir);
            await activity.RunScreen();
        }

        private async Task OnCreate(string dataDir)
        {
            // Device services before Forms and the app, which may resolve them.
            LocationService.Init();
            ConnectivityService.Init();
            DeviceIdService.Init();
            LocalStorageService.Init();

            FormsHost.Init();
            FormsHost.AlertHandler = null;
            // The App is created and started through FormsHost.InvokeAsync, so it runs on the
            // Forms thread, and this completes before any of the resolves below.
            await FormsHost.InvokeAsync(() => new App(new PlatformModule()).SendStart());

            // What Android's RequestSyncService starts for each request.
            RequestSyncService.Map(RequestSyncType.Chat, () => IoCContainer.Instance.Resolve<Chat.IMensagemSyncService>());
            // Two request types share the chat message sync service.
            RequestSyncService.Map(RequestSyncType.DispositivoComunicacoes, () => IoCContainer.Instance.Resolve<Chat.IMensagemSyncService>());
            RequestSyncService.Map(RequestSyncType.Logs, () => IoCContainer.Instance.Resolve<Triip.IMonitriipSyncService>());
            RequestSyncService.Map(RequestSyncType.SendApontamentosRequest, () => IoCContainer.Instance.Resolve<Apontamento.IApontamentoSyncService>());

            // The two alarm chains: the chat sync every 15 s and the Monitriip sync every hour.
            _chatAlarm = Alarm(RequestSyncType.Chat, TimeSpan.FromSeconds(15));
            // Each timer fires first after one interval, not at start-up, and then once every
            // interval.
            _monitriipAlarm = Alarm(RequestSyncType.Logs, TimeSpan.FromHours(1));

            // Any "usb_receiver" message checks the lock again, using the GPS speed from
            // IAvlInfoService, on the main thread.
            MessagingCenter.Subscribe<IUsbReceiver, string>(this, "usb_receiver", (sender, arg) =>
                Device.BeginInvokeOnMainThread(async () => await OpenCloseBloqueioAsync(IoCContainer.Instance.Resolve<IAvlInfoService>().VelocidadeGPS)));

            // OnStart
            IoCContainer.Instance.Resolve<ILocationService>().RequestLocationChanged(this);

            var avl = AvlUnit.Settings.Load(dataDir);
            // Setting DALNOLIA_AVL=on forces the unit on even when the saved settings have it
            // disabled.
            if (avl.Enabled || Environment.GetEnvironmentVariable("DALNOLIA_AVL") == "on")
            {
                _avl = new AvlUnit(IoCContainer.Instance.Resolve<ICommunicationService>(), avl);
                _avl.Start();
            }
        }

        /// <summary>An alarm chain: the sync of the request type runs every interval, as the Android alarms start it.</summary>
        private static Timer Alarm(RequestSyncType type, TimeSpan interval) =>
            new Timer(_ => IoCContainer.Instance.Resolve<IRequestSyncService>().ExecuteNow(type), null, interval, interval);

        public void OnLocationChanged(LocationResult location)
        {
            // The check is posted to the main thread, as the USB path is, so both sources feed one
            // sequence of checks that touch the lock fields.
            Device.BeginInvokeOnMainThread(async () => await OpenCloseBloqueioAsync(location.Speed));
        }

        /// <summary>
        /// With one sample per second: at 0 km/h both stamps move. At 25 km/h only
        /// _lastUpdateUnlock moves, so _lastUpdateLock keeps the last slow moment, and on the sixth
        /// fast second more than 5 s have passed and the modal opens. Back at 10 km/h,
        /// _lastUpdateLock moves while _lastUpdateUnlock keeps the last fast moment, so the first
        /// slow sample more than 2 s after it closes the modal.
        /// </summary>
        private async Task OpenCloseBloqueioAsync(int speed)
        {
            // On the first call both stamps are set whatever the speed, so the .Value reads below
            // never see null.
            if (!_lastUpdateLock.HasValue || speed <= ScanSpeed)
                _lastUpdateLock = DateTime.Now;
            if (!_lastUpdateUnlock.HasValue || speed > ScanSpeed)
                _lastUpdateUnlock = DateTime.Now;

            var navigationService = IoCContainer.Instance.Resolve<INavigationService>();
            // The lock never opens while App.isMonitrip is true.
            if (speed > ScanSpeed && !_bloqueioAberto && (DateTime.Now - _lastUpdateLock.Value).TotalSeconds > 5 && !App.isMonitrip)
            {
                _bloqueioAberto = true;
                await navigationService.OpenModalAsync<BloqueioViewModel>();
            }

            if (speed <= ScanSpeed && _bloqueioAberto && (DateTime.Now - _lastUpdateUnlock.Value).TotalSeconds > 2)
            {
                _bloqueioAberto = false;
                await navigationService.CloseModalAsync();
            }
        }

        private async Task RunScreen()
        {
            var screen = new Screen();
            Console.WriteLine(Screen.Help);
            while (true)
            {
                // Waits up to 10 s for the Forms host to go idle; on a timeout the screen is
                // printed as it stands.
                try { await FormsHost.IdleAsync(10000); } catch (TimeoutException) { }
                // Render runs on the Forms thread, wrapped in a completed task to fit InvokeAsync.
                Console.WriteLine(await FormsHost.InvokeAsync(() => Task.FromResult(screen.Render())));
                foreach (var error in FormsHost.Errors)
                    Console.WriteLine($"(error) {error.Message}");
                // The queue is drained after printing, so each error is shown once.
                while (FormsHost.Errors.TryDequeue(out _)) { }
                while (Shown.Messages.TryDequeue(out var message))
                    Console.WriteLine(message);

                Console.Write("> ");
                var line = Console.ReadLine();
                // End of input (null) or "quit" ends the loop, and Main then returns.
                if (line == null || line.Trim() == "quit")
                    return;
                // Commands also run on the Forms thread; a null reply prints nothing.
                var reply = await FormsHost.InvokeAsync(() => screen.Execute(line));
                if (reply != null)
                    Console.WriteLine(reply);
            }
        }
    }
}
